/*
 * Wraps a Civil site by object id and passes the id to the base and to ObjectId.
 */
using SolsaTix.Classes;


namespace SolsaTix.Objects
{
    public class Site : MelmevexCivilEntity, LorroRen.Interfaces.ISite
    {
        public Site(Autodesk.AutoCAD.DatabaseServices.ObjectId siteId) : base(siteId)
        {
            this.ObjectId = siteId;
        }
    }
}
