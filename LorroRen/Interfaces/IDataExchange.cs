/*
 * Contract for writing and reading data of a given type through text streams.
 */
using System.IO;

namespace LorroRen.Interfaces
{
    public interface IDataExchange
    {
        void SerializeData<T>(StreamWriter writer, object exportData);

        object DeserializeData<T>(StreamReader reader);
    }
}
