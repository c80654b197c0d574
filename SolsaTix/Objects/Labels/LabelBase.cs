/*
 * Resolves label text for surface labels by replacing tokens of the form <[...]> with property
 * values or computed expressions. ProcessLabelContentString finds each token and passes it to
 * RecursiveProcessProperties. That method first asks ResolveProperty for a handler in
 * PropertyResolvers, and otherwise evaluates a matching entry from Expressions. In an expression,
 * {Name} placeholders are replaced by resolved property text, and function calls are rewritten to
 * numbers through the ExpressionResolvers handlers and EvaluateFunction. The result is then
 * computed with DataTable.Compute. Tokens resolve only through handlers already registered in the
 * two dictionaries, and Name and Description come from the drawing label whenever an object id is
 * set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml.Serialization;

using ObjectId = Autodesk.AutoCAD.DatabaseServices.ObjectId;
using OpenMode = Autodesk.AutoCAD.DatabaseServices.OpenMode;
using Aec = Autodesk.Civil.DatabaseServices;

using LorroRen.Interfaces;
using LorroRen.Interfaces.Styles;

using LorroRen.Enums;
using LorroRen.Interfaces.Labels;
using Math = SolsaTix.Modules.Math;
using LorroRen.Interfaces.Collections;
using CalviVex.Modules;
using MELMEVEX_Logger;
using MELMEVEX_Logger.Enums;
using System.Linq;
namespace SolsaTix.Objects.Labels
{
	/// <summary>
	/// Labels compare equal by Name alone, so two labels whose names match are equal even when
	/// their object ids differ.
	/// </summary>
	[Serializable]
	public abstract class LabelBase : MelmevexEntity, IStyle, IEquatable<LabelBase>
	{

		#region Fields

		protected string _name = "";
		protected string _desc = "";

		/// <summary>
		/// Id of the drawing label; when it is null, Name and Description fall back to _name and
		/// _desc.
		/// </summary>
		protected ObjectId _labelId;
		protected ISurface _owner;

		#endregion Fields

		#region Delegates

		/// <summary>
		/// Receives the whole expression text and the position where a handler key was found, and
		/// returns the expression with that part rewritten.
		/// </summary>
		protected delegate string ExpressionHandler(string expression, int curPos);
		/// <summary>
		/// Receives the token code, such as the full &lt;[...]&gt; text, and returns the text to
		/// show in its place.
		/// </summary>
		protected delegate string PropertyHandler(string propertyCode);

		#endregion Delegates

		#region Properties

		[XmlIgnore]
		public abstract IStyle Style { get; set; }

		/// <summary>
		/// Entries whose names the property handlers are looked up by, and whose codes fill {Name}
		/// placeholders inside expressions.
		/// </summary>
		public List<IProperty> Properties { get; set; } = new();
		/// <summary>
		/// Candidate expressions, each matched by its Name against the token text that follows
		/// &lt;[.
		/// </summary>
		public List<IExpression> Expressions { get; set; } = new();

		public ObjectId ObjectId => _labelId;
		public long ID => ObjectId.Handle.Value;

		public virtual string Name
		{
			// Opens the label read-only inside a committed transaction and reports its style name;
			// an error while reading it is logged and leaves the empty string.
			get
			{
				string retVal = "";
				if (!_labelId.IsNull)
				{
					Classes.AutoCAD.UsingTransactionCommit(Classes.AutoCAD.Active.Database, (tr) =>
					{
						var label = tr.GetObject(_labelId, OpenMode.ForRead) as Aec.LabelBase;
						try
						{
							retVal = label.StyleName;
						}
						catch (Exception e)
						{
							Globals.Application.Logger.Current.Add(new LogData(e.Message));
						}
					});
				}
				else
					retVal = _name;

				return retVal;
			}
			set
			{

			}
		}


		public virtual string Description
		{
			// Reads the label's description the same way Name reads the style name, but without
			// the try/catch that Name has inside the callback.
			get
			{
				string retVal = "";
				if (!_labelId.IsNull)
				{
					Classes.AutoCAD.UsingTransactionCommit(Classes.AutoCAD.Active.Database, (tr) =>
					{
						Aec.LabelBase pLabel = tr.GetObject(_labelId, OpenMode.ForRead) as Aec.LabelBase;
						retVal = pLabel.Description;
					});
				}
				else
					retVal = _desc;
				return retVal;
			}
		}

		/// <summary>
		/// Keyed by property name; ResolveProperty uses a handler only when its key equals the Name
		/// of an entry in Properties.
		/// </summary>
		protected Dictionary<string, PropertyHandler> PropertyResolvers { get; private set; } = new();
		/// <summary>
		/// Keyed by the text that starts a function or symbol in an expression; most keys end with
		/// an opening parenthesis, so they match only at the full function name.
		/// </summary>
		protected Dictionary<string, ExpressionHandler> ExpressionResolvers { get; private set; } = new();

		public virtual double Rotation { get; set; }

		[XmlIgnore]
		public virtual IPoint InsertionLocation { get; set; }
		[XmlIgnore]
		public virtual IPoint DraggedLocation { get; set; }
		public virtual LabelType Type { get; set; }

		#endregion Properties

		#region Constructors

		/// <summary>
		/// Binds this object to an existing drawing label, whose style name and description then
		/// serve as Name and Description.
		/// </summary>
		protected LabelBase(ObjectId labelId)
		{
			_labelId = labelId;
		}

		protected LabelBase()
		{
		}

		#endregion Constructors

		#region Methods

		/// <summary>
		/// The base label reports that nothing was updated.
		/// </summary>
		public virtual bool Update()
		{
			return false;
		}

		public bool Equals(LabelBase other)
			=> other != null && Name == other.Name;


		public override bool Equals(object obj)
			=> Equals(obj as LabelBase);

		public abstract bool Create(ISurface ownerSurface);
		protected virtual void PopulatePropertiesExpressions() { }
		/// <summary>
		/// The trailing parenthesis in each key keeps similar names apart: at ATAN2(1,2) the key
		/// ATAN( fails because its fifth character differs, and SQR( does not match the start of
		/// SQRT(.
		/// </summary>
		protected virtual void RegisterDefaultHandlers()
		{
			// Default handlers
			ExpressionResolvers["IF"] = (expr, pos) =>
				EvaluateFunction(expr, pos, Array.Empty<string>(), (args) =>
				{
					// IF goes through the multi-argument overload, which passes three computed
					// results; the condition arrives as the text of a computed bool, such as True,
					// which bool.TryParse accepts, and any other text yields NaN.
					if (!bool.TryParse(args[0], out var condition)) return double.NaN;
					return condition ? double.Parse(args[1]) : double.Parse(args[2]);
				});

			ExpressionResolvers["ABS("] = (expr, pos) => EvaluateFunction(expr, pos, System.Math.Abs);
			ExpressionResolvers["ACOS("] = (expr, pos) => EvaluateFunction(expr, pos, System.Math.Acos);
			ExpressionResolvers["ASIN("] = (expr, pos) => EvaluateFunction(expr, pos, System.Math.Asin);
			ExpressionResolvers["ATAN("] = (expr, pos) => EvaluateFunction(expr, pos, System.Math.Atan);
			ExpressionResolvers["CEIL("] = (expr, pos) => EvaluateFunction(expr, pos, System.Math.Ceiling);
			ExpressionResolvers["COS("] = (expr, pos) => EvaluateFunction(expr, pos, System.Math.Cos);
			ExpressionResolvers["COSH("] = (expr, pos) => EvaluateFunction(expr, pos, System.Math.Cosh);
			ExpressionResolvers["COT("] = (expr, pos) => EvaluateFunction(expr, pos, x => 1.0 / System.Math.Tan(x));
			ExpressionResolvers["CSC("] = (expr, pos) => EvaluateFunction(expr, pos, x => 1.0 / System.Math.Sin(x));
			ExpressionResolvers["CSCH("] = (expr, pos) => EvaluateFunction(expr, pos, x => 1.0 / System.Math.Sinh(x));
			ExpressionResolvers["DEG2GRD("] = (expr, pos) => EvaluateFunction(expr, pos, Math.DegreesToGrads);
			ExpressionResolvers["DEG2RAD("] = (expr, pos) => EvaluateFunction(expr, pos, Math.DegreesToRadians);
			ExpressionResolvers["EXP("] = (expr, pos) => EvaluateFunction(expr, pos, System.Math.Exp);
			ExpressionResolvers["FLOOR("] = (expr, pos) => EvaluateFunction(expr, pos, System.Math.Floor);
			ExpressionResolvers["GRD2DEG("] = (expr, pos) => EvaluateFunction(expr, pos, Math.GradsToDegrees);
			ExpressionResolvers["GRD2RAD("] = (expr, pos) => EvaluateFunction(expr, pos, Math.GradsToRads);
			ExpressionResolvers["LOG("] = (expr, pos) => EvaluateFunction(expr, pos, System.Math.Log);
			ExpressionResolvers["LOG10("] = (expr, pos) => EvaluateFunction(expr, pos, System.Math.Log10);
			ExpressionResolvers["POW10("] = (expr, pos) => EvaluateFunction(expr, pos, x => System.Math.Pow(10, x));
			ExpressionResolvers["RAD2DEG("] = (expr, pos) => EvaluateFunction(expr, pos, Math.RadiansToDegrees);
			ExpressionResolvers["RAD2GRD("] = (expr, pos) => EvaluateFunction(expr, pos, Math.RadiansToGrads);
			ExpressionResolvers["ROUND("] = (expr, pos) => EvaluateFunction(expr, pos, x => System.Math.Round(x));
			ExpressionResolvers["SEC("] = (expr, pos) => EvaluateFunction(expr, pos, x => 1.0 / System.Math.Cos(x));
			ExpressionResolvers["SECH("] = (expr, pos) => EvaluateFunction(expr, pos, x => 1.0 / System.Math.Cosh(x));
			ExpressionResolvers["SIN("] = (expr, pos) => EvaluateFunction(expr, pos, System.Math.Sin);
			ExpressionResolvers["SINH("] = (expr, pos) => EvaluateFunction(expr, pos, System.Math.Sinh);
			ExpressionResolvers["SQR("] = (expr, pos) => EvaluateFunction(expr, pos, x => x * x);
			ExpressionResolvers["SQRT("] = (expr, pos) => EvaluateFunction(expr, pos, System.Math.Sqrt);
			ExpressionResolvers["TAN("] = (expr, pos) => EvaluateFunction(expr, pos, System.Math.Tan);
			ExpressionResolvers["TANH("] = (expr, pos) => EvaluateFunction(expr, pos, System.Math.Tanh);
			ExpressionResolvers["TRUNC("] = (expr, pos) => EvaluateFunction(expr, pos, System.Math.Truncate);

			// Two-argument functions split their inner text on commas, compute each part, then
			// parse it as a double; MAX(2,5) becomes 5.
			ExpressionResolvers["ATAN2("] = (expr, pos) =>
				EvaluateFunction(expr, pos, Array.Empty<string>(), args =>
					System.Math.Atan2(double.Parse(args[0]), double.Parse(args[1])));
			ExpressionResolvers["FMOD("] = (expr, pos) =>
				EvaluateFunction(expr, pos, Array.Empty<string>(), args =>
					double.Parse(args[0]) % double.Parse(args[1]));
			ExpressionResolvers["MAX("] = (expr, pos) =>
				EvaluateFunction(expr, pos, Array.Empty<string>(), args =>
					System.Math.Max(double.Parse(args[0]), double.Parse(args[1])));
			ExpressionResolvers["MIN("] = (expr, pos) =>
				EvaluateFunction(expr, pos, Array.Empty<string>(), args =>
					System.Math.Min(double.Parse(args[0]), double.Parse(args[1])));
			ExpressionResolvers["POW("] = (expr, pos) =>
				EvaluateFunction(expr, pos, Array.Empty<string>(), args =>
					System.Math.Pow(double.Parse(args[0]), double.Parse(args[1])));
			// The second argument is parsed as an integer count; the only difference between
			// ROUNDDOWN and ROUNDUP is the bool passed to Math.Round.
			ExpressionResolvers["ROUNDDOWN("] = (expr, pos) =>
				EvaluateFunction(expr, pos, Array.Empty<string>(), args =>
					Math.Round(double.Parse(args[0]), int.Parse(args[1]),
						false));
			ExpressionResolvers["ROUNDUP("] = (expr, pos) =>
				EvaluateFunction(expr, pos, Array.Empty<string>(), args =>
					Math.Round(double.Parse(args[0]), int.Parse(args[1]),
						true));

			// These three handlers ignore the position and replace every occurrence in the whole
			// expression. Not and And are DataTable.Compute's logical operator words, and pi is
			// written with a dot so Compute can read it.
			ExpressionResolvers["pi"] = (expr, pos) => expr.Replace("pi", System.Math.PI.ToString(System.Globalization.CultureInfo.InvariantCulture));
			ExpressionResolvers["!"] = (expr, pos) => expr.Replace("!", "Not");
			ExpressionResolvers["&"] = (expr, pos) => expr.Replace("&", "And");
		}
		/// <summary>
		/// Scans for tokens that open with &lt;[ and passes each one to RecursiveProcessProperties;
		/// a token runs from &lt;[ through the character after the next ].
		/// </summary>
		public virtual string ProcessLabelContentString(string labelContent)
		{
			string retVal = labelContent;
			// Any exception ends processing and returns the text as replaced so far.
			try
			{
				int i = 0;
				bool modified = false;
				while (i < retVal.Length - 2)
				{
					if (retVal.Substring(i, 2) == "<[")
					{
						int index = retVal.IndexOf(']', i);
						// The length counts the ] plus one more character, the closing >. For Elev
						// <[Z]>, with i at 5 and ] at 8, the token is the five characters <[Z]>.
						string propFindStr = retVal.Substring(i, (index - i) + 2);
						string resolvedProp = RecursiveProcessProperties(propFindStr);

						if (!string.IsNullOrEmpty(resolvedProp))
						{
							// A token that comes back unchanged could not be resolved and is shown
							// as ???, so it is not found again; Replace changes every copy of the
							// token at once.
							if (resolvedProp == propFindStr)
								retVal = retVal.Replace(propFindStr, "???");
							else
								retVal = retVal.Replace(propFindStr, resolvedProp);

							modified = true;
						}
					}

					// After any change the scan restarts at 0, because the replaced text shifts
					// positions and may itself contain new tokens.
					if (modified)
					{
						i = 0;
						modified = false;
					}
					else
						i++;
				}
			}
			catch (Exception e)
			{
			}

			return retVal;
		}
		/// <summary>
		/// Resolves one token: a property handler wins; otherwise the first expression whose Name
		/// follows the two-character &lt;[ prefix is evaluated. When neither applies, the token is
		/// returned unchanged.
		/// </summary>
		public string RecursiveProcessProperties(string propCode)
		{
			string retVal = propCode;
			bool propFound = false;

			// Find the property handler
			try
			{
				var prop = ResolveProperty(propCode);
				if (prop != null)
				{
					retVal = retVal.Replace(propCode, prop.Value);
					propFound = true;
				}
			}
			catch (Exception e)
			{
			}
			if (!propFound)
			{
				// No property matched, try the expressions
				foreach (var exp in Expressions)
				{
					try
					{
						// Match expression
						if (retVal.Substring(2).StartsWith(exp.Name))
						{
							#region Build Math String
							// Each {Name} placeholder that names an entry in Properties is
							// replaced by that property's code resolved recursively, so a property
							// may itself be an expression; a placeholder with no matching property
							// stays in the text.
							string mathStr = string.Empty;
							string nameStr = string.Empty;
							IProperty inlineProp = null;
							string orgExp = exp.ExpressionString;
							for (int index = 0; index < orgExp.Length; index++)
							{
								if (orgExp.Substring(index, 1) == "{")
								{
									int closeIndex = orgExp.IndexOf("}", index);
									nameStr = orgExp.Substring(index, closeIndex - index + 1);
									string inlineName = nameStr.TrimStart('{').TrimEnd('}');
									IProperty inlineArg = null;
									// Find the Property
									foreach (var prp in Properties)
									{
										if (prp.Name == inlineName)
										{
											inlineArg = prp;
											break;
										}
									}
									// Resolve The property
									if (inlineArg != null)
									{
										mathStr = RecursiveProcessProperties(inlineArg.Code);
										orgExp = orgExp.Replace(nameStr, mathStr);
									}
								}

								// At each position, the first handler whose key starts there
								// rewrites the expression.
								foreach (var pair in ExpressionResolvers)
								{
									if (orgExp.Substring(index).StartsWith(pair.Key))
									{
										// The handler result replaces the expression text, so
										// later positions scan the updated expression.
										orgExp = pair.Value(orgExp, index);
										break;
									}
								}
							}
							#endregion
							// DataTable.Compute evaluates the finished arithmetic. A numeric
							// result is stored as a double Property and anything else as text, and
							// the first expression that gets this far ends the search.
							System.Data.DataTable dt = new DataTable();
							var testVal = dt.Compute(orgExp, "");
							if (testVal != retVal)
							{
								if (Math.IsNumeric(testVal.ToString()))
									inlineProp = new Property(double.Parse(testVal.ToString()), propCode);
								else
									inlineProp = new Property(testVal.ToString(), propCode);
								retVal = retVal.Replace(propCode, inlineProp.Value);
								propFound = true;
								break;
							}
						}
					}
					catch (Exception e)
					{
					}
				}
			}
			return retVal;
		}
		/// <summary>
		/// Picks the first entry in Properties whose name occurs anywhere in the code and has a
		/// handler, so list order matters: with Elev listed before Elevation, the code
		/// &lt;[Elevation]&gt; is resolved by the Elev handler. Returns null when nothing matches.
		/// </summary>
		protected virtual IProperty ResolveProperty(string propCode)
		{
			IProperty property = null;
			foreach (var pr in Properties)
			{
				if (propCode.Contains(pr.Name) && PropertyResolvers.TryGetValue(pr.Name, out var handler))
				{
					property = new Property(handler(propCode), propCode);
					break;
				}
			}
			return property;
		}
		/// <summary>
		/// Works like the expression branch of RecursiveProcessProperties but returns the raw
		/// computed text. It does not stop at the first match, so a later expression is tested
		/// against the text an earlier one produced.
		/// </summary>
		protected virtual string ResolveExpression(string expression)
		{
			string retVal = expression;
			foreach (var exp in Expressions)
			{
				try
				{
					// Match expression
					if (retVal.Substring(2).StartsWith(exp.Name))
					{
						#region Build Math String
						string mathStr = string.Empty;
						string nameStr = string.Empty;
						string orgExp = exp.ExpressionString;
						for (int index = 0; index < orgExp.Length; index++)
						{
							if (orgExp.Substring(index, 1) == "{")
							{
								int closeIndex = orgExp.IndexOf("}", index);
								nameStr = orgExp.Substring(index, closeIndex - index + 1);
								string inlineName = nameStr.TrimStart('{').TrimEnd('}');
								IProperty inlineArg = null;
								// Find the Property
								foreach (var prp in Properties)
								{
									if (prp.Name == inlineName)
									{
										inlineArg = prp;
										break;
									}
								}
								// Resolve The property
								if (inlineArg != null)
								{
									mathStr = RecursiveProcessProperties(inlineArg.Code);
									orgExp = orgExp.Replace(nameStr, mathStr);
								}
							}
							foreach (var pair in ExpressionResolvers)
							{
								if (orgExp.Substring(index).StartsWith(pair.Key))
								{
									orgExp = pair.Value(orgExp, index);
									break;
								}
							}

						}
						#endregion
						// Calculated the full string
						System.Data.DataTable dt = new DataTable();
						var testVal = dt.Compute(orgExp, "");
						if (testVal != retVal)
						{
							retVal = testVal.ToString();
						}
					}
				}
				catch (Exception e)
				{

				}
			}
			return retVal;
		}

		/// <summary>
		/// Reads a number written with a dot, as label files are; a number in the current culture's
		/// form is still read.
		/// </summary>
		protected static bool TryParseCoordinate(string text, out double value)
		{
			// Trying the invariant culture first reads 1.5 as 1.5 under any culture. 1,5 fails
			// that attempt because Float does not allow thousands separators, and is then read by
			// a current culture that uses a decimal comma.
			return double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value)
				|| double.TryParse(text, out value);
		}
		/// <summary>
		/// Rewrites one single-argument call. The argument runs from the first ( after the position
		/// to the first ) after it; it is resolved and computed, and the whole call text is
		/// replaced by the function result. For SQRT(16)+1 at position 0, the argument is 16, the
		/// result is 4, and the string becomes 4+1.
		/// </summary>
		public virtual string EvaluateFunction(string expressionString, int curExpPos, Func<double, double> action)
		{
			try
			{
				int topBlock = expressionString.IndexOf("(", curExpPos) + 1;
				int move = expressionString.IndexOf(")", curExpPos);
				string nameStr = expressionString.Substring(topBlock, move - topBlock);

				// resolve the properties of the string
				string assyTotFt = RecursiveProcessProperties(nameStr);

				// Evaluate it's value as a calculation
				DataTable dt = new DataTable();
				object result = dt.Compute(assyTotFt, "");

				if (result != DBNull.Value)
				{
					double val1 = double.Parse(result.ToString());

					// get the trig value
					double trigVal = action(val1);

					// repace the expression with the assigned valued for display purposes
					nameStr = expressionString.Substring(curExpPos, move - curExpPos + 1);
					// Written with the invariant culture so Compute can read the number later;
					// Replace also rewrites any identical call elsewhere in the string.
					expressionString = expressionString.Replace(nameStr, trigVal.ToString(System.Globalization.CultureInfo.InvariantCulture));
				}
			}
			catch (Exception e)
			{
			}

			// On any failure the expression comes back unchanged.
			return expressionString;
		}
		/// <summary>
		/// Multi-argument form: the text between the parentheses is split on commas, and each part
		/// is resolved and computed separately. Two parts call the action with two strings and
		/// three parts with three; for POW(2,3) the action gets 2 and 3 and the call text becomes
		/// 8.
		/// </summary>
		public virtual string EvaluateFunction(string expressionString, int curExpPos, string[] parameters, Func<string[], double> action)
		{
			try
			{
				int topBlock = expressionString.IndexOf("(", curExpPos) + 1;
				int move = expressionString.IndexOf(")", curExpPos);
				string nameStr = expressionString.Substring(topBlock, move - topBlock);
				string[] sArray = nameStr.Split(',');

				string param1 = RecursiveProcessProperties(sArray[0]);
				string param2 = RecursiveProcessProperties(sArray[1]);
				string? param3 = sArray.Length == 3?  RecursiveProcessProperties(sArray[2]):null;

				// Evaluate it's value as a calculation
				DataTable dt = new DataTable();
				object result1 = dt.Compute(param1, "");
				object result2 = dt.Compute(param2, "");
				object? result3 = param3 != null ? dt.Compute(param3, "") : null;

				// result3 is null only when there were exactly two parts, which selects the
				// two-argument branch.
				if (result1 != DBNull.Value && result2 != DBNull.Value && result3 == null)
				{
					string[] arguments = [result1.ToString(), result2.ToString()];
					double trigVal = action(arguments);
					nameStr = expressionString.Substring(curExpPos, move - curExpPos + 1);
					expressionString = expressionString.Replace(nameStr, trigVal.ToString(System.Globalization.CultureInfo.InvariantCulture));
				}
				else if (result1 != DBNull.Value && result2 != DBNull.Value && result3 != DBNull.Value)
				{
					string[] arguments = [result1.ToString(), result2.ToString(), result3.ToString()];
					double trigVal = action(arguments);
					nameStr = expressionString.Substring(curExpPos, move - curExpPos + 1);
					expressionString = expressionString.Replace(nameStr, trigVal.ToString(System.Globalization.CultureInfo.InvariantCulture));
				}
			}
			catch (Exception e)
			{
			}

			return expressionString;
		}

		#endregion Methods
	}
}
