/*
 * Provides the base item for the collections: a name, a description and a numeric ID, each marked
 * [DataSerialize]. Each setter raises Modified and sets IsModified, but only when the value really
 * changes. New instances draw an increasing ID from a shared lock-free counter seeded by clock
 * ticks. ToXRecord returns null here, which tells the collection's save routine to write the
 * marked properties itself by reflection. XML reading and writing use a single element that
 * carries Name and Desc attributes.
 */
using LorroRen.Interfaces.Collections;
using System;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;

namespace CysaVia
{
    public class CollectibleBase: ICollectible, ICloneable, IXmlSerializable
    {

        #region Public Object Methods
        
        /// <summary>
        /// MemberwiseClone makes a shallow copy, so the copy shares the original's Modified
        /// subscribers and reference-typed values. Giving the copy a new ID then raises Modified on
        /// the copy whenever the new ID differs, and that reaches the shared subscribers.
        /// </summary>
        public object Clone()
        {
            var copy = this.MemberwiseClone() as CollectibleBase;
            if (copy != null)
            {
                // The copy's ID comes straight from the clock, so the shared counter in NextId is
                // neither consulted nor advanced.
                copy.ID = System.DateTime.Now.Ticks;
            }
            return copy;
        }
        #endregion
        #region Private Data
        private long _id;
        /// <summary>
        /// Highest ID handed out by NextId, shared by all instances and all threads.
        /// </summary>
        private static long _lastId;
        #endregion

        /// <summary>
        /// Returns the current tick count, or one more than the last issued ID when the clock has
        /// not moved past it, so IDs strictly increase even within one tick. Example: last 1000
        /// with now 1000 gives 1001, and now 1500 gives 1500. The compare-exchange retries when
        /// another thread changed _lastId between the read and the write, so two callers never get
        /// the same value.
        /// </summary>
        private static long NextId()
        {
            long now = DateTime.Now.Ticks;
            long last, next;
            do
            {
                // Interlocked.Read keeps the 64-bit read atomic, even in a 32-bit process.
                last = Interlocked.Read(ref _lastId);
                next = now > last ? now : last + 1;
            } while (Interlocked.CompareExchange(ref _lastId, next, last) != last);
            return next;
        }

        [DataSerialize]
        public virtual string Name
        { 
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnModified();
                }
            }
        }

        [DataSerialize]
        public virtual string Description
        {
            get { return _desc; }
            set
            {
                if (_desc != value)
                {
                    _desc = value;
                    OnModified();
                }
            }
        }
        /// <summary>
        /// The constructor's assignment always changes the ID from 0 to a positive tick value, so
        /// every new instance starts with IsModified true.
        /// </summary>
        [DataSerialize]
        public virtual long ID
        {
            get
            {
                return _id;
            }
            set
            {
                if (_id != value)
                {
                    _id = value;
                    OnModified();
                }
            }
        }
        public virtual bool IsModified { get; protected set; }
        #region Protected Data
        /// <summary>
        /// Sent as KeyName in every Modified event this item raises. Nothing in this class assigns
        /// it beyond its empty initial value.
        /// </summary>
        protected string _collectiblesParentKey = string.Empty;
        #endregion
        private string _name = "";
        private string _desc = "";
        public CollectibleBase()
        {
            ID = NextId();
        }

        #region Public Collectible Methods
        /// <summary>
        /// Raises the event before setting the flag, so handlers see IsModified as it was before
        /// this change.
        /// </summary>
        public virtual void OnModified()
        {
            Modified?.Invoke(this, new CollectibleEventArgs(_collectiblesParentKey));
            IsModified = true;
        }

        /// <summary>
        /// A null result sends CollectionBase.SaveToDrawing down its reflection path, and overrides
        /// that return an Xrecord replace that path. Calling this clears IsModified.
        /// </summary>
        public virtual object ToXRecord(object parentDictionary = null)
        {
            IsModified = false;
            return null;
        }
        #endregion

        #region Public Object Methods
        public virtual System.Xml.Schema.XmlSchema GetSchema() { return null; }

        /// <summary>
        /// Takes Name and Desc from the current element's attributes, or from a first child
        /// ElementName (the shape WriteXml writes), whose attributes then win. Other children are
        /// skipped up to the end tag. The ID is not read from the XML but set from the clock, and a
        /// missing attribute yields null.
        /// </summary>
        public virtual void ReadXml(XmlReader reader)
        {
            reader.MoveToContent();
            string sName = reader.GetAttribute("Name");
            string sDesc = reader.GetAttribute("Desc");
            // The flag must be read before ReadStartElement moves past the element. An empty
            // element has no end tag, so ReadEndElement has to be skipped for it.
            bool isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (!isEmpty)
            {
                reader.MoveToContent();
                if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "ElementName")
                {
                    sName = reader.GetAttribute("Name");
                    sDesc = reader.GetAttribute("Desc");
                }
                while (reader.MoveToContent() != XmlNodeType.EndElement && !reader.EOF)
                {
                    reader.Skip();
                }
                reader.ReadEndElement();
            }
            ID = DateTime.Now.Ticks;
            Name = sName;
            Description = sDesc;
        }

        /// <summary>
        /// The ID is not written, and Desc appears only when it is non-empty, so reading it back
        /// gives a null Description.
        /// </summary>
        public virtual void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("ElementName");
            writer.WriteAttributeString("Name", Name);
            if (!string.IsNullOrEmpty(Description))
            {
                writer.WriteAttributeString("Desc", Description);
            }
            writer.WriteEndElement();
        }
        #endregion
        #region Public Events
        public virtual event EventHandler<ICollectibleEventArgs> Modified;
        #endregion
    }

    public class Styles_Blank : CollectibleBase
    {
        public Styles_Blank() : base()
        {
            
        }
    }
}
