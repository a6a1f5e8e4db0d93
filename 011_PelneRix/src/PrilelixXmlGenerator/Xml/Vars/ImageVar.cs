using static PelneRix.PrilelixVarClasses.PrilelixXmlFolder.PrilelixXmlGenerator;
using PrilelixXmlGenerator.Common;
using System;

namespace PrilelixXmlGenerator.Xml.Vars
{
	/// <summary>
	/// Class that defines and holds all data required for an image node and how it is formatted in the resulting xml file
	/// </summary>
	public class ImageVar
	{
		#region Public Properties
		public string TagName { get; set; } // Name of the tag node in the resulting xml file
		public VarType VarType { get; set; }    // The RaldaVo Data Source type (Summary, ResultString, PreTestData, PostTestData)
		public string FilePath { get; set; }	// The full path to the image file
		public byte[] ImageArray { get; set; }	// The array of bytes in the image file
		public string ImageString { get { return Convert.ToBase64String(this.ImageArray); } }	// The base64 string representation of the image
		#endregion Public Properties

		#region Constructors and Methods
		public ImageVar() { }

		public ImageVar(string name, VarType varType, string path)
		{
			this.TagName = name;
			this.VarType = varType;
			this.FilePath = path;
			this.ImageArray = CmnFunctions.GetByteArrayFromPath(path);
		}

		public void UpdateImageVar(ImageVar newImageVar)
		{
			this.FilePath = newImageVar.FilePath;
			this.ImageArray = newImageVar.ImageArray;
		}
		#endregion Constructors and Methods
	}
}
