using static PelneRix.PrilelixVarClasses.PrilelixXmlFolder.PrilelixXmlGenerator;
using PrilelixXmlGenerator.Common;
using System;

namespace PrilelixXmlGenerator.Xml.Vars
{
	/// <summary>
	/// Class that defines and holds all data required for a tag node and how it is formatted in the resulting xml file
	/// </summary>
	public class TagVar
	{
		#region Public Properties
		public string TagName { get; set; } // Name of the tag node in the resulting xml file
		public object TagValue { get; set; }  // Value of the tag node in the resulting xml file
		public VarType VarType { get; set; }    // The RaldaVo Data Source type (Summary, ResultString, PreTestData, PostTestData)
		public DataType DataType { get; set; }    // The data/value type of the data/tag var (similar to strongly typed variable - String, Int, Float, Bool, or Binary)
		#endregion Public Properties

		#region Constructors and Methods
		
		public TagVar(string tagName, object value, VarType varType)
		{
			this.TagName = tagName;
			this.VarType = varType;
			this.TagValue = value;
			this.DataType = CmnFunctions.GetDataTypeFromObject(value);
		}

		public void UpdateDataVar(TagVar newDataVar)
		{
			this.TagValue = newDataVar.TagValue;
			this.DataType = newDataVar.DataType;
		}
		#endregion Constructors and Methods
	}
}
