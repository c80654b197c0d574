using System;
using System.Collections.Generic;

namespace LorroRen.Interfaces
{
    /// <summary>
    /// Alignment with station and offset queries. StationOffsetAtPoint returns the station as Item1
    /// and the offset as Item2.
    /// </summary>
    public interface IAlignment : ICivilEntity
    {
        /// <summary>
        /// Gets a list of profiles
        /// </summary>
        List<IProfile> Profiles { get; }
        /// <summary>
        /// Gets the side of the alignment given the offset
        /// </summary>
        /// <param name="offset"></param>
        /// <returns></returns>
         string Side(Double offset);

        /// <summary>
        /// 
        /// Gets the Station and offset of the alignment at the point.
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        Tuple<Double, Double> StationOffsetAtPoint(IPoint point);

        /// <summary>
        /// 
        /// Returns the string representation of this station of a given alignment
        /// </summary>
        /// <param name="rawStation">The station length for which to return the formatted string.</param>
        /// <returns></returns>
        /// \par Description:
        /// This method determines the index to the correct station equation (starting with the most recent equation
        /// and stepping backward because the most recent equations take into consideration any that precedede it), and
        /// formats the station value based on the normalized station and the index of the station equation.
        string GetStationStringWithEquations(Double rawStation);

    }
}
