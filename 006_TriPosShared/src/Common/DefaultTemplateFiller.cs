/*
 * Fills a text receipt template whose fields are written as {{Name}} and whose layout is marked
 * with tags such as @{Center}, @{Right}, @{Label} and @{Bold}. SetPropertyAttributes must run
 * first: it scans the lines, records an attribute entry per aligned field in TemplateAttributes
 * and strips every tag from Target. The ReplaceField overloads and ReplaceFields then swap
 * placeholders for values passed through JustifyText, which adds the "$" prefix, the formatting
 * hooks and padding against MaxRowPrintSize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TriPos.Shared.Models;

namespace TriPos.Shared.Common
{
	public class DefaultTemplateFiller : TemplateFiller
	{

		#region Private Fields

		private const string fieldBegin = "{{";
		private const string fieldEnd = "}}";
		public List<TemplateFieldAttributes> TemplateAttributes { get; set; }

		#endregion

		#region Public Methods

		public DefaultTemplateFiller(string sourceTemplate = null) : base(sourceTemplate)
		{

		}
		/// <summary>
		/// The value goes through JustifyText again here; for an aligned field already formatted by
		/// ReplaceFields, the isParsed flag makes this second pass return it unchanged, so padding
		/// and markers are not doubled.
		/// </summary>
		public override void ReplaceField(string fieldName, string value)
		{
			Target = Target.Replace(fieldBegin + fieldName + fieldEnd, JustifyText(fieldName, value));
		}
		/// <summary>
		/// Fills each {{PropertyName}} placeholder from the object's public properties found by
		/// reflection; properties whose type is in doNotReplace are skipped and their placeholders
		/// stay in Target.
		/// </summary>
		public override void ReplaceFields(object sourceObject, List<Type> doNotReplace = null)
		{
			if (sourceObject != null)
			{
				PropertyInfo[] properties = sourceObject.GetType().GetProperties();

				foreach (var property in properties)
				{
					if (property.GetValue(sourceObject) == null)
					{
						// These amounts are emptied by RemoveField0Value first, bypassing
						// JustifyText; RemoveField alone would pass "" through JustifyText, and a
						// currency-flagged field would then print a lone "$".
						if(property.Name == "CashbackAmount" || property.Name == "TipAmount" || property.Name == "SurchargeAmount")
							RemoveField0Value(property.Name);
						RemoveField(property.Name);
						continue;
					}
					else if (property.PropertyType == typeof(List<string>))
					{
						ReplaceField(property.Name, (List<string>)property.GetValue(sourceObject));
					}
					else if (doNotReplace == null || !doNotReplace.Contains(property.PropertyType))
					{
						ReplaceField(property.Name, JustifyText(property.Name, property.GetValue(sourceObject).ToString()));
					}
				}
			}
		}
		public override void ReplaceField(string fieldName, List<string> lines)
		{
			// Lines are joined with CRLF; an empty list gives an empty value.
			var multiLine = string.Join("\r\n", lines);
			Target = Target.Replace(fieldBegin + fieldName + fieldEnd, JustifyText(fieldName, multiLine));
		}

		public override void RemoveField(string fieldName)
		{
			ReplaceField(fieldName, string.Empty);
		}

		/// <summary>
		/// Finds the first attribute with this property name and, if it is not yet parsed, applies
		/// in order the "$" prefix, bold, reverse, double-char and big-char hooks, then alignment.
		/// Unknown or already parsed fields come back as given.
		/// </summary>
		public string JustifyText(string propertyName, string value)
		{
			var field = TemplateAttributes.Where(p => p.propertyName == propertyName).FirstOrDefault();
			if (field != null && !field.isParsed)
			{
				if (field.isCurrency)
				{
					value = "$" + value;
				}

				if (field.isBold)
				{
					value = BoldText(value);
				}
				if (field.isReverse)
				{
					value = ReverseText(value);
				}
				if (field.isDoubleChar)
				{
					value = DoubleCharText(value);
				}
				if (field.isBigChar)
				{
					value = BigCharText(value);
				}
				// Header and Footer are centred line by line; any other field, even one with
				// several lines, is centred as one string. Empty values are left alone and stay
				// unparsed.
				if (field.alignment == "Center" && value != "")
				{
					if(propertyName == "Footer" || propertyName == "Header")
					{
						if (value.Contains("\r\n"))
						{
							string[] multiDeliminators = { "\r\n" };
							var centeredLines = value.Split(multiDeliminators, StringSplitOptions.None);
							var x = 0;
							foreach (var line in centeredLines)
							{
								centeredLines[x] = CenterJustify(line);
								x++;
							}
							// CombineLines puts CRLF after every line, the last included, so a
							// centred two-line header gains a trailing line break.
							value = CombineLines(centeredLines);
						}
						else
						{
							value = CenterJustify(value);
						}
					}
					else
					{
						value = CenterJustify(value);
					}
					field.isParsed = true;
				}
				if (field.alignment == "Right" && value != "")
				{
					value = RightJustify(value, field.labelLength);
					field.isParsed = true;
				}
			}
			return value;

		}

		private string CombineLines(string[] lines)
		{
			var combinedString = "";
			foreach(var line in lines)
			{
				combinedString = combinedString +line +"\r\n";
			}
			return combinedString;
		}
		#endregion

		#region Private Methods

		public override string BoldText(string value)
		{
			return value;
		}
		public override string ReverseText(string value)
		{
			return value;
		}
		public override string DoubleCharText(string value)
		{
			return value;
		}
		public override string BigCharText(string value)
		{
			return value;
		}
		/// <summary>
		/// Adds (MaxRowPrintSize - length) / 2 spaces, rounded down, on the left only; with a row
		/// size of 40, an 11-character value gets 14 spaces. The length includes any markers
		/// already added by the hooks.
		/// </summary>
		private string CenterJustify(string value)
		{
			int SpaceCount = 0;
			var CenterCount = (MaxRowPrintSize - value.Length);

			if (CenterCount > 0)
			{
				SpaceCount = (CenterCount / 2);

				for (; SpaceCount != 0; SpaceCount--)
				{
					value = " " + value;
				}
			}
			return value;
		}
		/// <summary>
		/// Pads so that label, spaces and value fill the row: with a row size of 40, a 6-character
		/// label and "$12.50", 40 - 6 - 6 = 28 spaces are added.
		/// </summary>
		private string RightJustify(string value, int labelLength)
		{
			int SpaceCount = (MaxRowPrintSize - value.Length) ;
			SpaceCount -= labelLength;
			if (SpaceCount > 0)
			{

				for (; SpaceCount != 0; SpaceCount--)
				{
					value = " " + value;
				}
			}

			return value;
		}

		private List<string> TemplateConverter()
		{
			string[] multiDeliminators = { "\r\n\r\n" };
			string[] singleDeliminators = { "\r\n" };
			var splitString = Target.Split(multiDeliminators, StringSplitOptions.None);
			var lineList = new List<string>();
			foreach (var line in splitString)
			{
				if (line.Contains("\r\n"))
				{
					var newLine = line.Split(singleDeliminators, StringSplitOptions.None);
					foreach(var value in newLine)
					{
						lineList.Add(value);
					}
				}
				else
				{
					lineList.Add(line);
				}
			}

			return lineList;
		}

		/// <summary>
		/// The field name is the text after @{Center} or @{Right} with the braces removed.
		/// </summary>
		public override void SetPropertyAttributes(ReceiptRequestDto request)
		{
			var templateAttributes = new List<TemplateFieldAttributes>();
			List<string> lineList = TemplateConverter();
			var deliminator = new string[] { "@{Center}" };
			var rightDeliminator = new string[] { "@{Right}" };
			foreach (var line in lineList)
			{
				var fieldAttribute = new TemplateFieldAttributes();
				if (line.Contains("@{Center}"))
				{
					fieldAttribute.alignment = "Center";
					var pair = line.Split(deliminator, StringSplitOptions.None);
					// For "@{Center}@{Bold}{{Header}}" this gives "@{Bold}Header", and the @{Bold}
					// step below strips the tag to leave "Header"; a tag placed before @{Center}
					// never enters the name.
					fieldAttribute.propertyName = ReplaceBraces(pair[1]);
				}

				if (line.Contains("@{CurrencyCode}") && request.CurrencyCode != CurrencyCodeDto.None)
				{
					fieldAttribute.isCurrency = true;
				}

				if (line.Contains("@{Right}"))
				{
					fieldAttribute.alignment = "Right";
					var replacedLine = line.Replace("@{CurrencyCode}", string.Empty);

					var pair = replacedLine.Split(rightDeliminator, StringSplitOptions.None);
					fieldAttribute.propertyName = ReplaceBraces(pair[1]);
				}
				if (line.Contains("@{Label}"))
				{
					fieldAttribute.hasLabel = true;
					var replacedLine = line.Replace("@{Label}", string.Empty);

					var pair = replacedLine.Split(rightDeliminator, StringSplitOptions.None);
					// The label length is the text before @{Right}:
					// "Total:@{Label}@{Right}{{TotalAmount}}" gives "Total:", so labelLength is 6.
					fieldAttribute.labelLength = pair[0].Length;
				}
				if(fieldAttribute.propertyName == "SubTotalAmount")
				{
					var receiptType = Receipt.GetReceiptTypeString(request.ReceiptType);
					fieldAttribute.labelLength = receiptType.Length;
				}
				if (line.Contains("@{Bold}"))
				{
					fieldAttribute.isBold = true;
					fieldAttribute.propertyName = fieldAttribute.propertyName?.Replace("@{Bold}", string.Empty);
				}
				if (line.Contains("@{Reverse}"))
				{
					fieldAttribute.isReverse = true;
					fieldAttribute.propertyName = fieldAttribute.propertyName?.Replace("@{Reverse}", string.Empty);
				}
				if (line.Contains("@{DoubleChar}"))
				{
					fieldAttribute.isDoubleChar = true;
					fieldAttribute.propertyName = fieldAttribute.propertyName?.Replace("@{DoubleChar}", string.Empty);
				}
				if (line.Contains("@{BigChar}"))
				{
					fieldAttribute.isBigChar = true;
					fieldAttribute.propertyName = fieldAttribute.propertyName?.Replace("@{BigChar}", string.Empty);
				}

				// Only lines with @{Center} or @{Right} set a property name, so other lines add no
				// entry and any bold-style tags on them have no effect.
				if (fieldAttribute.propertyName != null && fieldAttribute.alignment != null)
				{
					fieldAttribute.isParsed = false;
					templateAttributes.Add(fieldAttribute);
				}
			}
			TemplateAttributes = templateAttributes;
			// All tags are removed, leaving only the {{Name}} placeholders for the fill methods.
			Target = Target.Replace("@{Center}", string.Empty).Replace("@{Right}", string.Empty).Replace("@{CurrencyCode}", string.Empty).Replace("@{Label}", string.Empty).Replace("@{Bold}", string.Empty).Replace("@{Reverse}", string.Empty).Replace("@{DoubleChar}", string.Empty).Replace("@{BigChar}", string.Empty);
		}

		private string ReplaceBraces(string value)
		{
			return value.Replace(fieldBegin, string.Empty).Replace(fieldEnd, string.Empty);
		}

		/// <summary>
		/// Removes a label field from a template.
		/// </summary>
		/// <param name="fieldName">The field to remove.</param>
		public override void RemoveLabelField(string fieldName)
		{
			Target = Target.Replace(fieldName + "\r\n", "");
		}

		/// <summary>
		/// Removes a amount 000$ field from a template.
		/// </summary>
		/// <param name="fieldName">The field to remove.</param>
		public override void RemoveField0Value(string fieldName)
		{
			// Empties the placeholder directly, without JustifyText, so no "$" prefix, markers or
			// padding are added.
			Target = Target.Replace(fieldBegin + fieldName + fieldEnd, string.Empty);
		}

        #endregion

    }
}
