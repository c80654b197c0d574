/*
 * Base style with a name, a numeric id and a description. Each setter raises Modified only when
 * the value actually changes, so a collection listening to it saves only on real edits.
 */
using System;

using CysaVia;
using LorroRen.Interfaces.Collections;
using LorroRen.Interfaces.Styles;

namespace BelteRix
{
	public class StylesBase : IStyle, ICollectible
	{
		private string _name;
		private long _id;
		private string _desc;
		protected string _styleKey = string.Empty;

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

		public virtual string Description
		{
			get
			{
				return _desc;
			}

			set
			{
				if (_desc != value)
				{
					_desc = value;
					OnModified();
				}
			}
		}

		public bool IsModified { get; set; }

		protected virtual void OnModified()
		{
			// Events carry _styleKey, which stays empty unless a subclass sets it.
			Modified?.Invoke(this, new CollectibleEventArgs(_styleKey));
		}

		public virtual object ToXRecord(object parentDictionary = null)
		{
			// The base returns null and builds no record.
			return null;
		}

		public virtual event EventHandler<ICollectibleEventArgs> Modified;
	}
}
