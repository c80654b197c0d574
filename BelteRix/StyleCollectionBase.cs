/*
 * Keeps a list of style objects that is reread from the current AutoCAD drawing before each public
 * read or change, and writes the list back whenever the collection raises its Modified event. A
 * read walks the nested dictionaries and turns each Xrecord of "Name=value" strings into a style
 * object, choosing the type by the record's key in SurfaceStyleKeys and dropping repeats by name.
 * Add, Remove and the indexer setters edit the freshly read list and raise Modified. Both
 * constructors subscribe CollectionModified to that event, and it saves the list through
 * SaveStylesToDrawing. Styles placed through Add or an indexer setter forward their own Modified
 * events through ItemModified, so a property change on them also triggers a save.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

using CysaVia;
using LorroRen.Interfaces.Collections;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace BelteRix
{
	public abstract class StyleCollectionBase : IEnumerable<ICollectible>
	{
		/// <summary>
		/// Maps each dictionary key under which styles are stored to the style type saved there,
		/// and a new list is built on each access. CollectionModified uses it to split a save by
		/// type, and ReadStylesFromDrawing uses it to pick the type to build for each key
		/// dictionary.
		/// </summary>
		public static List<KeyValuePair<string, Type>> SurfaceStyleKeys => new List<KeyValuePair<string, Type>>
		{
			new KeyValuePair<string, Type>("Melmevex_SurfStatLabels", typeof(SurfaceStatisticLabelStyle)),
			new KeyValuePair<string, Type>("Melmevex_ExtendedFLOffsets", typeof(global::Settings.FLStepOffsetExtended_Offsets)),
		};

		/// <summary>
		/// An empty key means the collection holds styles of every type in SurfaceStyleKeys. A key
		/// named there limits it to that type, and any other key leaves the collection empty.
		/// </summary>
		protected string styleKey = string.Empty;
		/// <summary>
		/// GetStyles replaces this cache on each call, so a change to it lasts only if it is saved
		/// to the drawing before the next reload.
		/// </summary>
		protected List<ICollectible> styles = new List<ICollectible>();
		/// <summary>
		/// CollectionModified toggles this flag so that the Modified event it raises again does not
		/// start a second save.
		/// </summary>
		protected bool IsModifying;
		/// <summary>
		/// True only while the keyed constructor loads; while it is true, CollectionModified skips
		/// saving.
		/// </summary>
		protected bool IsLoading;

		public virtual int Count
		{
			get
			{
				GetStyles();
				return styles.Count;
			}
		}

		public virtual ICollectible this[int index]
		{
			get
			{
				GetStyles();
				// An empty list returns null for any index; otherwise an index out of range throws
				// from List<T>.
				if (styles.Count > 0)
				{
					return styles[index];
				}

				return null;
			}
			set
			{
				GetStyles();
				// The replacement moves the ItemModified subscription from the old style to the
				// new one and raises Modified, which saves the list.
				if (!ReferenceEquals(styles[index], value))
				{
					styles[index].Modified -= ItemModified;
					styles[index] = value;
					styles[index].Modified += ItemModified;
                    OnModified();
				}
			}
		}

		public virtual ICollectible this[string styleName]
		{
			get
			{
				GetStyles();
				// First throws InvalidOperationException when no style has that name; when several
				// share the name, the first one wins.
				return styles.First(s => s.Name == styleName);
			}
			set
			{
				GetStyles();
				// Every style with that name is replaced, and Modified is raised once per
				// replacement, so each replacement saves the whole list.
				for (int i = styles.Count - 1; i >= 0; i--)
				{
					if (styles[i].Name == styleName && !ReferenceEquals(styles[i], value))
					{
						styles[i].Modified -= ItemModified;
						styles[i] = value;
						styles[i].Modified += ItemModified;
                        OnModified();
                    }
				}
			}
		}

		protected StyleCollectionBase()
		{
			// With no key, the collection reads styles of every known type.
			GetStyles();
			// Subscribing here makes every Modified raise from this instance write the list back
			// to the drawing.
			Modified += CollectionModified;
		}

		protected StyleCollectionBase(string styleKey)
		{
			IsLoading = true;
			this.styleKey = styleKey ?? string.Empty;
			GetStyles();
			Modified += CollectionModified;
            IsLoading = false;
		}

		protected void GetStyles()
		{
            // The list is rebuilt from newly constructed objects, so subscriptions made on the
            // previous list's items do not carry over.
            styles = (styleKey == "") ? ReadStylesFromDrawing() : ReadStylesFromDrawing(styleKey);
		}

		public virtual void Add(ICollectible style)
		{
			IsModifying = false;
			GetStyles();

			// A null style is ignored and raises no event.
			if (style != null)
			{
				styles.Add(style);
                if (styles.Count > 0 && styles[styles.Count - 1] == style)
                {
                    styles[styles.Count - 1].Modified += ItemModified;
                    // Raising Modified saves the reread list plus the new style, under the key
                    // carried by the event.
                    OnModified();
                }
            }
            IsModifying = false;
        }

		public bool Contains(string styleName, string styleKey = "")
		{
			GetStyles();
			// Matches by name only, within the freshly read list.
			return styles.Any(s => s.Name == styleName);
		}

        public virtual void Remove(int index, string styleKey = "")
        {
            IsModifying = false;
            GetStyles();

            // An index outside the reread list throws ArgumentOutOfRangeException before any event
            // is raised.
            styles.RemoveAt(index);
            OnModified();

            IsModifying = false;
        }

        public virtual void Remove(string styleName, string styleKey = "")
		{
            IsModifying = false;
			GetStyles();
			
			// Searching from the end removes only the last style with that name.
			for (int i = styles.Count - 1; i >= 0; i--)
			{
				if (styles[i].Name == styleName)
				{
					styles.RemoveAt(i);
					break;
				}
			}
            // Modified is raised even when no style matched, so the unchanged list is still
            // written back.
            OnModified();

            IsModifying = false;
		}

		public virtual IEnumerator<ICollectible> GetEnumerator()
		{
            GetStyles();
			// The enumerator gets an array copy, so rereads during iteration do not change what it
			// yields.
			return new CollectibleEnumerator(styles.ToArray());
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		//Update method when a collection is modified - primarily to update drawing
		protected void CollectionModified(object sender, ICollectibleEventArgs e)
		{
            if (!IsLoading)
			{
                // On an outer call IsModifying is false, so it becomes true and Modified is raised
                // again, which re-enters this handler. That nested call takes the else branch and
                // only sets the flag back to false. The outer call then does the single save.
                if (!IsModifying)
                {
                    IsModifying = !IsModifying;
                    OnModified();
                    // The list saved here is the one GetStyles loaded last. The target dictionary
                    // comes from the event's key, not from this instance's key. An empty key saves
                    // each style type under its own key.
                    if (string.IsNullOrEmpty(e.KeyName))
                    {
                        foreach (KeyValuePair<string, Type> k in SurfaceStyleKeys)
                        {
                            // Example: with two SurfaceStatisticLabelStyle items and one
                            // FLStepOffsetExtended_Offsets item, the first key's dictionary gets
                            // two records and the second gets one. A type with no items has its
                            // dictionary emptied.
                            SaveStylesToDrawing(styles.Where(s => s.GetType() == k.Value).ToList(), k.Key);
                        }
                    }
                    else
                    {
                        SaveStylesToDrawing(styles, e.KeyName);
                    }
                }
                else
                {
                    IsModifying = !IsModifying;
                }            
			}
		}

		protected void ItemModified(object sender, ICollectibleEventArgs e)
        {
			OnModified();
        }

		protected virtual void OnModified()
		{
			Modified?.Invoke(this, new CollectibleEventArgs(styleKey));
		}

		protected void SaveStylesToDrawing(List<ICollectible> allStyles, string styleKey)
		{
			// With no open document, nothing is saved.
			Document doc = Application.DocumentManager.CurrentDocument;
			if (doc != null)
			{
				Database db = doc.Database;
				// Turning undo recording off keeps these dictionary writes out of the undo
				// history.
				db.DisableUndoRecording(true);
				try
				{
					using (Transaction transaction = db.TransactionManager.StartTransaction())
					{
						DBDictionary namedObjectsDict = transaction.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead) as DBDictionary;
						DBDictionary appD;
						// The path is Named Objects Dictionary → Melmevex_Apps →
						// Melmevex_SurfaceTools → style key → one Xrecord per style name. Any
						// missing level is created.
						if (namedObjectsDict.Contains("Melmevex_Apps"))
						{
							appD = transaction.GetObject(namedObjectsDict.GetAt("Melmevex_Apps"), OpenMode.ForWrite) as DBDictionary;
						}
						else
						{
							appD = new DBDictionary();
							// The named objects dictionary was opened for read, so it must be
							// upgraded before a new entry can be added.
							namedObjectsDict.UpgradeOpen();
							namedObjectsDict.SetAt("Melmevex_Apps", appD);
							transaction.AddNewlyCreatedDBObject(appD, true);
						}

						if (appD != null)
						{
							DBDictionary curD;
							if (appD.Contains("Melmevex_SurfaceTools"))
							{
								curD = transaction.GetObject(appD.GetAt("Melmevex_SurfaceTools"), OpenMode.ForWrite) as DBDictionary;
							}
							else
							{
								curD = new DBDictionary();
								if (!appD.IsWriteEnabled)
								{
									appD.UpgradeOpen();
								}

								appD.SetAt("Melmevex_SurfaceTools", curD);
								transaction.AddNewlyCreatedDBObject(curD, true);
							}

							if (curD != null)
							{
								DBDictionary curStyleD;
								if (curD.Contains(styleKey))
								{
									curStyleD = (DBDictionary)transaction.GetObject(curD.GetAt(styleKey), OpenMode.ForWrite);
								}
								else
								{
									if (!curD.IsWriteEnabled)
									{
										try
										{
											curD.UpgradeOpen();
										}
										catch (Exception ex)
										{
											// If upgrading fails, the dictionary is opened again
											// for write through the transaction.
											ObjectId tempDid = curD.ObjectId;
											curD = (DBDictionary)transaction.GetObject(tempDid, OpenMode.ForWrite);
										}
									}
									try
									{
										curStyleD = new DBDictionary();
										curD.SetAt(styleKey, curStyleD);
										transaction.AddNewlyCreatedDBObject(curStyleD, true);
									}
									catch (Exception ex) 
									{
										// If the key dictionary can't be created, the method
										// returns without committing, so nothing from this save is
										// kept.
										return; 
									}
								}

								// Ids are gathered first and erased afterwards, because the
								// dictionary can't be changed while it is being enumerated. Every
								// old record is removed, so a style missing from allStyles
								// vanishes from the drawing.
								List<ObjectId> oldIds = new List<ObjectId>();
								DbDictionaryEnumerator itr = curStyleD.GetEnumerator();
								while (itr.MoveNext())
								{
									oldIds.Add(itr.Current.Value);
								}
								foreach (ObjectId oldId in oldIds)
								{
									Xrecord xrec = (Xrecord)transaction.GetObject(oldId, OpenMode.ForWrite);
									curStyleD.Remove(xrec.ObjectId);
									xrec.Erase();
								}

								foreach (ICollectible item in allStyles)
								{
									// Each public property becomes one ASCII string value
									// "Name=value" in the style's Xrecord, using ToString; a null
									// value gives "Name=".
									List<PropertyInfo> propList = new List<PropertyInfo>(item.GetType().GetProperties());
									Xrecord newRecord = new Xrecord();
									foreach (PropertyInfo ti in propList)
									{
										string xrecString = ti.Name + "=";
										var val = ti.GetValue(item, null);
										// A list-valued property becomes one group per element,
										// listing the element's non-null properties as
										// (Prop:value) and ending with ';', and the final ';' is
										// trimmed. Example: two labels with Text A and B give
										// "Labels=(Text:A);(Text:B)", and an empty list gives
										// "Labels=".
										if (val is System.Collections.IList valAsList)
										{
											foreach (object valItem in valAsList)
											{
												foreach (PropertyInfo labelPropInfo in (new List<PropertyInfo>(valItem.GetType().GetProperties())))
												{
													object val2 = labelPropInfo.GetValue(valItem, null);
													if (val2 != null)
													{
														xrecString = xrecString + "(" + labelPropInfo.Name + ":" + (val2?.ToString()) + ")";
													}
												}
												xrecString = xrecString + ";";
											}
											
											if (xrecString.EndsWith(";"))
											{
												xrecString = xrecString.TrimEnd(';');
											}
										}
										else
										{
											xrecString = xrecString + (val?.ToString());
										}
										

										ResultBuffer valueXrec = new ResultBuffer();
										valueXrec.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, xrecString));
										newRecord.Append(valueXrec);
									}

									// Records are keyed by style name, so when two styles share a
									// name, only the later one's record remains.
									if (curStyleD.Contains(item.Name))
									{
										curStyleD.Remove(item.Name);
										curStyleD.SetAt(item.Name, newRecord);
									}
									else
									{
										curStyleD.SetAt(item.Name, newRecord);
									}
									transaction.AddNewlyCreatedDBObject(newRecord, true);
								}
							}
						}

						// The commit applies the clearing and the rewriting together. An exception
						// before it is swallowed by the catch below, and the uncommitted
						// transaction is discarded.
						transaction.Commit();
					}
				}
				catch (Exception ex) { }
				db.DisableUndoRecording(false);
			}
		}

        protected List<ICollectible> ReadStylesFromDrawing(string styleKey)
        {
            List<ICollectible> styles = new List<ICollectible>();

            // Only the two keys in SurfaceStyleKeys are recognised, and any other key returns an
            // empty list. Each known key reads every style and keeps only those of its type.
            switch (styleKey)
            {
                case "Melmevex_SurfStatLabels":
                    styles = ReadStylesFromDrawing()
                            .Where(s => s.GetType() == typeof(SurfaceStatisticLabelStyle)).ToList();
                    break;

                case "Melmevex_ExtendedFLOffsets":
                    styles = ReadStylesFromDrawing()
                            .Where(s => s.GetType() == typeof(global::Settings.FLStepOffsetExtended_Offsets)).ToList();
                    break;

                default:
                    break;
            }

            return styles;
        }

        protected List<ICollectible> ReadStylesFromDrawing()
		{
			List<ICollectible> styles = new List<ICollectible>();

			Document doc = Application.DocumentManager.CurrentDocument;
            if (doc != null)
			{
				Database db = doc.Database;
				db.DisableUndoRecording(true);
				try
				{
					using (Transaction transaction = db.TransactionManager.StartTransaction())
					{
						DBDictionary namedObjectsDict = transaction.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead) as DBDictionary;
						DBDictionary appD;
						// Missing Melmevex_Apps or Melmevex_SurfaceTools dictionaries are created
						// and committed, so a read can change the drawing.
						if (namedObjectsDict.Contains("Melmevex_Apps"))
						{
							appD = transaction.GetObject(namedObjectsDict.GetAt("Melmevex_Apps"), OpenMode.ForWrite) as DBDictionary;
						}
						else
						{
							appD = new DBDictionary();
							namedObjectsDict.UpgradeOpen();
							namedObjectsDict.SetAt("Melmevex_Apps", appD);
							transaction.AddNewlyCreatedDBObject(appD, true);
						}

						if (appD != null)
						{
							DBDictionary curD;
							if (appD.Contains("Melmevex_SurfaceTools"))
							{
								curD = transaction.GetObject(appD.GetAt("Melmevex_SurfaceTools"), OpenMode.ForWrite) as DBDictionary;
							}
							else
							{
								curD = new DBDictionary();
								if (!appD.IsWriteEnabled)
								{
									appD.UpgradeOpen();
								}
								
								appD.SetAt("Melmevex_SurfaceTools", curD);
								transaction.AddNewlyCreatedDBObject(curD, true);
							}

							if (curD != null)
							{
								DbDictionaryEnumerator itr = curD.GetEnumerator();
								while (itr.MoveNext())
								{
									transaction.GetObject(itr.Value, OpenMode.ForWrite);
									// The inner loop walks all key dictionaries on every pass of
									// the outer loop, so each record is read once per key
									// dictionary. The name check below keeps the first style read
									// for each name, across all types.
									DbDictionaryEnumerator curStyleDbEnum = curD.GetEnumerator();
									while (curStyleDbEnum.MoveNext())
									{
										// First throws when a key dictionary's name is not in
										// SurfaceStyleKeys. The outer catch then ends the read,
										// and the styles gathered so far are returned.
										var testResult = SurfaceStyleKeys.Where(x => x.Key == curStyleDbEnum.Current.Key).First();
										if (testResult.Key != "")
										{
											DbDictionaryEnumerator itr1 = ((DBDictionary)transaction.GetObject(curStyleDbEnum.Value, OpenMode.ForRead)).GetEnumerator();
											while (itr1.MoveNext())
											{
												Xrecord xrec = transaction.GetObject(itr1.Value, OpenMode.ForRead) as Xrecord;
												if (xrec != null)
												{
													List<KeyValuePair<string, object>> xrecList = new List<KeyValuePair<string, object>>();
													ICollectible newStyle = null;
													XrecordEnumerator itr2 = xrec.GetEnumerator();
													while (itr2.MoveNext())
													{
														// Each value is split on '=': the text before the
														// first '=' is the property name, and the text
														// between the first and second '=' is its value. A
														// value with no '=' throws and ends the read as
														// above.
														string[] temp = itr2.Current.Value.ToString().Split('=');
														xrecList.Add(new KeyValuePair<string, object>(temp[0], temp[1]));
													}

													switch (testResult.Key)
													{
														case "Melmevex_SurfStatLabels":
															newStyle = new SurfaceStatisticLabelStyle(xrecList);
															break;
														case "Melmevex_ExtendedFLOffsets":
															newStyle = new global::Settings.FLStepOffsetExtended_Offsets(xrecList);
															break;
														default:
															newStyle = new StylesBase();
															break;
													}
                                                    if (!styles.Any(s => s.Name == newStyle.Name))
                                                    {
                                                        styles.Add(newStyle);
                                                    }

                                                }
                                            }
                                        }
									}
								}
							}
						}
						transaction.Commit();
					}
				}
				catch (Exception ex) { }
				db.DisableUndoRecording(false);
			}
			return styles;
		}

		/// <summary>
		/// OnModified raises this event with this instance's styleKey, and the constructors
		/// subscribe CollectionModified to it.
		/// </summary>
		public virtual event EventHandler<ICollectibleEventArgs> Modified;
	}
}
