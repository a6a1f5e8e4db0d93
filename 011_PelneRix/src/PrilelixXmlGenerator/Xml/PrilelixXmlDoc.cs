/*
 * Accumulates an asset header, per-result variables and loaded subform content, then serializes
 * them into one UTF-8 XML document. Callers construct the document, fill the asset header, and add
 * tag, image and array variables through the Set and Update methods. Each of those methods goes
 * through GetResultNdx to pick a result header by GUID. CreatePrilelixXmlStream does the actual
 * writing, and GeneratePrilelixXmlString and WritePrilelixXml both call it and differ only in
 * where the bytes end up. Both constructors seed one default result header and one subform entry,
 * and the lookup fallback relies on that header.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

using static PelneRix.PrilelixVarClasses.PrilelixXmlFolder.PrilelixXmlGenerator;
using PrilelixXmlGenerator.Common;
using PrilelixXmlGenerator.Xml.Header;
using PrilelixXmlGenerator.Xml.Vars;
using PrilelixXmlGenerator.Xml.Vars.Array;

namespace PrilelixXmlGenerator.Xml
{
	/// <summary>
	/// Class that defines and holds all data required for the resulting PrilelixXml file formatting and writing
	/// </summary>
	public class PrilelixXmlDoc
	{
		#region Public Properties

		public int FileFormat { get; set; }		// The file format version of the resulting xml file (ie. 1, 2, or 3)
		public string PrilelixVersion { get; set; }  // The version of the RaldaVo application that generates this xml file (affects how the resulting xml file is imported into the RaldaVo asset) 
		public static readonly string MinimumRequiredPrilelixVersion = "11.3.5.001";	// Minimum RaldaVo version that supports the IntArray nodes, and internal image handling
		public AssetHeader AssetHeader { get; set; }    // AssetHeader object containing all information pertaining to the asset
		public List<ResultHeader> ResultHeaders { get; set; }	// A list of ResultHeader objects containing all information pertinent to each result within the asset
		/// <summary>
		/// Both constructors seed this list with one SubformLoadedObj built from two empty strings.
		/// </summary>
		public List<PelneRix.SubformLoadedObj> LoadedSubformList { get; set; }
		public List<string> LoadedImagesList { get; set; }

		#endregion Public Properties

		#region Constructors and Methods
		/// <summary>
		/// FileFormat stays at 0 and the version stays empty, so the root attributes read
		/// fileformat 0 and an empty pdbversion unless they are set later.
		/// </summary>
		public PrilelixXmlDoc()
		{
			this.FileFormat = 0;
			this.PrilelixVersion = "";
			this.AssetHeader = new AssetHeader();
			// This single header is what GetResultNdx falls back to, so the setters have a target
			// before any header with a matching GUID exists.
			this.ResultHeaders = new List<ResultHeader> { new ResultHeader() };
			this.LoadedSubformList = new List<PelneRix.SubformLoadedObj> { new PelneRix.SubformLoadedObj("", "") };
			this.LoadedImagesList = new List<string>();
		}
		
		/// <summary>
		/// Seeds the lists the same way as the parameterless constructor; only the root's
		/// fileformat and pdbversion attributes differ.
		/// </summary>
		public PrilelixXmlDoc(int format, string version)
		{
			this.FileFormat = format;
			this.PrilelixVersion = version;
			this.AssetHeader = new AssetHeader();
			this.ResultHeaders = new List<ResultHeader> { new ResultHeader() };
			this.LoadedSubformList = new List<PelneRix.SubformLoadedObj> { new PelneRix.SubformLoadedObj("", "") };
			this.LoadedImagesList = new List<string>();
		}
		#endregion Contructors and Methods

		/// <summary>
		/// Returns the position of the header whose ResultGuid matches exactly. A null or empty
		/// GUID, or one with no match, maps to 0, so the result is never negative and unknown GUIDs
		/// quietly target the first header. An empty ResultHeaders list would make index 0 fail in
		/// every caller.
		/// </summary>
		private int GetResultNdx(string resultGuid)
        {
			int ndx = -1;
			if(!string.IsNullOrEmpty(resultGuid))
            {
				ndx = this.ResultHeaders.FindIndex(h => h.ResultGuid.Equals(resultGuid));
            }
			return ((ndx < 0) ? 0 : ndx);
        }

		#region Result header setting methods
		/// <summary>
		/// Parses with the current culture. A string that does not parse leaves the stored date
		/// unchanged and raises nothing.
		/// </summary>
		public void UpdateResultTestDate(string resultGuid, string testDate)
        {
			DateTime parsedDate = new DateTime();
			if(DateTime.TryParse(testDate, out parsedDate))
            {
				UpdateResultTestDate(resultGuid, parsedDate);
            }
        }
		
		public void UpdateResultTestDate(string resultGuid, DateTime testDate)
		{
			int ndx = GetResultNdx(resultGuid);
			if(ndx >= 0)
            {
				this.ResultHeaders[ndx].TestDate = testDate;
            }
		}
		
		/// <summary>
		/// Accepts only values from 0 up to the number of DecimalFormat names minus one. For
		/// instance, with three names, 2 is stored while 3 or -1 is ignored without error.
		/// </summary>
		public void UpdateDecimalFormat(string resultGuid, int format)
		{
			int ndx = GetResultNdx(resultGuid);
			int numFormats = Enum.GetNames(typeof(DecimalFormat)).Length;
			if(ndx >= 0 && format >= 0 && format < numFormats)
            {
				this.ResultHeaders[ndx].DecimalFormat = (DecimalFormat)format;
            }
		}
		
		/// <summary>
		/// Upserts keyed on TagName and VarType together, with ordinal string comparison. The same
		/// name under another VarType becomes a separate entry, while a match has its value and
		/// DataType replaced and keeps its place in the list.
		/// </summary>
		public void SetTagVarInResultHeader(string resultGuid, TagVar dataVar)
		{
			int ndx = GetResultNdx(resultGuid);
			int datVarNdx = this.ResultHeaders[ndx].TagVars.FindIndex(var => var.TagName.Equals(dataVar.TagName) && var.VarType == dataVar.VarType);
			if(datVarNdx < 0)
            {
				this.ResultHeaders[ndx].TagVars.Add(dataVar);
            }
			else
            {
				this.ResultHeaders[ndx].TagVars[datVarNdx].UpdateDataVar(dataVar);
            }
		}

		/// <summary>
		/// Images follow the same upsert rule. A match keeps its TagName and VarType and takes the
		/// new file path and bytes.
		/// </summary>
		public void SetImageVarInResultHeader(string resultGuid, ImageVar imageVar)
		{
			int ndx = GetResultNdx(resultGuid);
			int varNdx = this.ResultHeaders[ndx].ImageVars.FindIndex(var => var.TagName.Equals(imageVar.TagName) && var.VarType == imageVar.VarType);
			if(varNdx < 0)
			{
				this.ResultHeaders[ndx].ImageVars.Add(imageVar);
			}
			else
			{
				this.ResultHeaders[ndx].ImageVars[varNdx].UpdateImageVar(imageVar);
			}
		}

		/// <summary>
		/// Unlike the tag setter, a match here is extended rather than replaced. Items are appended
		/// and numbered after the existing ones, so an array holding 3 items that receives 2 more
		/// ends with indexes 1 through 5.
		/// </summary>
		public void SetArrayVarInResultHeader(string resultGuid, VarType varType, string tagName, List<object> arrayItems)
		{
			int resultNdx = GetResultNdx(resultGuid);
			int arrayVarNdx = this.ResultHeaders[resultNdx].ArrayVars.FindIndex(var => var.ArrayName.Equals(tagName) && var.VarType == varType);
			if(arrayVarNdx < 0)
            {
				this.ResultHeaders[resultNdx].ArrayVars.Add(new ArrayVar(tagName, varType, arrayItems));
            }
			else
            {
				this.ResultHeaders[resultNdx].ArrayVars[arrayVarNdx].AddArrayItems(arrayItems);
            }
		}
		#endregion Result header setting methods

		#region Finalization methods
		/// <summary>
		/// Returns the same content as CreatePrilelixXmlStream, as text. Disposing the reader also
		/// disposes the stream.
		/// </summary>
		public string GeneratePrilelixXmlString()
		{
			string retXmlString = "";
			MemoryStream xmlStream = CreatePrilelixXmlStream();
			// The writer leaves the stream at its end, so without this rewind ReadToEnd would
			// return an empty string.
			xmlStream.Position = 0;

			using(StreamReader reader = new StreamReader(xmlStream))
			{
				retXmlString = reader.ReadToEnd();
			}

			return retXmlString;
		}

		/// <summary>
		/// Builds the same element layout as CreatePrilelixXmlStream, with two differences. It
		/// formats dates with the current culture instead of the invariant one, and it writes every
		/// non-null subform, including ones with blank content.
		/// </summary>
		public string GeneratePrilelixXmlString_old()
		{
			string retXmlString = "";
			MemoryStream xmlStream = new MemoryStream();
			int varTypeCount = Enum.GetValues(typeof(VarType)).Length;
			string tagNodeName = "tag";
			string arrayNodeName = "array";
			string arrayItemNodeName = "arrayitem";
			XmlWriterSettings schemaValidationSettings = new XmlWriterSettings
			{
				Indent = true,
				IndentChars = "\t",
				Encoding = Encoding.UTF8,
			};

			using (XmlWriter schemaWriter = XmlWriter.Create(xmlStream, schemaValidationSettings))
			{
				// Begin the document
				schemaWriter.WriteStartDocument();
				schemaWriter.WriteStartElement("raldavo.testdata");
				schemaWriter.WriteAttributeString("version", "1.0");
				schemaWriter.WriteAttributeString("fileformat", this.FileFormat.ToString());
				schemaWriter.WriteAttributeString("pdbversion", this.PrilelixVersion);

				// Asset header
				schemaWriter.WriteStartElement("form");
				schemaWriter.WriteAttributeString("name", this.AssetHeader.FormName);
				schemaWriter.WriteAttributeString("devguid", this.AssetHeader.FormGuid);
				schemaWriter.WriteAttributeString("eqguid", this.AssetHeader.AssetGuid);
				if(this.AssetHeader.AssetModDate.HasValue)
                {
					schemaWriter.WriteAttributeString("moddate", this.AssetHeader.AssetModDate.Value.ToString("MM/dd/yyyy HH:mm:ss"));
				}

				// Result headers
				foreach(var resultHeader in this.ResultHeaders)
                {
					schemaWriter.WriteStartElement("test");
					schemaWriter.WriteAttributeString("date", (resultHeader.TestDate.HasValue ? resultHeader.TestDate.Value.ToString("MM/dd/yyyy HH:mm:ss") : ""));
					schemaWriter.WriteAttributeString("resultsguid", resultHeader.ResultGuid);
					schemaWriter.WriteAttributeString("numformat", ((int)resultHeader.DecimalFormat).ToString());

					// For each possible VarType
					for(int varTypeNdx = 0; varTypeNdx < varTypeCount; varTypeNdx++)
                    {
						// Open the respective VarType node
						schemaWriter.WriteStartElement(Enum.GetName(typeof(VarType), varTypeNdx));

						// For each DataVar of the given VarType
						foreach(var dataVar in resultHeader.TagVars.Where(var => (int)var.VarType == varTypeNdx))
                        {
							schemaWriter.WriteStartElement(tagNodeName);
							schemaWriter.WriteAttributeString("name", dataVar.TagName);
							schemaWriter.WriteAttributeString("type", Enum.GetName(typeof(DataType), dataVar.DataType));
							schemaWriter.WriteString(dataVar.TagValue.ToString());
							schemaWriter.WriteEndElement();
                        }

						// For each ArrayVar of the given VarType
						foreach(var arrayVar in resultHeader.ArrayVars.Where(var => (int)var.VarType == varTypeNdx))
                        {
							schemaWriter.WriteStartElement(arrayNodeName);
							schemaWriter.WriteAttributeString("name", arrayVar.ArrayName);

							// For each ArrayItem within the ArrayVar.ArrayItems collection
							foreach(var arrayItem in arrayVar.ArrayItems)
                            {
								schemaWriter.WriteStartElement(arrayItemNodeName);
								schemaWriter.WriteAttributeString("index", arrayItem.Ndx.ToString());
								schemaWriter.WriteAttributeString("type", Enum.GetName(typeof(DataType), arrayItem.DataType));
								schemaWriter.WriteString(arrayItem.Value.ToString());
								schemaWriter.WriteEndElement();
							}

							// Close the array node for the current ArrayVar in the ResultHeader.Arrays collection
							schemaWriter.WriteEndElement();
						}
					
						// Close the current VarType node
						schemaWriter.WriteEndElement();
                    }
					
					// Close the result node for the current ResultHeader in the this.ResultHeaders collection
					schemaWriter.WriteEndElement();
                }

				// Write the loaded subform documents
				if(this.LoadedSubformList.Count > 0)
                {
					schemaWriter.WriteStartElement("SubformList");
					foreach(PelneRix.SubformLoadedObj loadedObj in this.LoadedSubformList)
                    {
						if(loadedObj != null)
                        {
							schemaWriter.WriteStartElement("SubformDefinition");
							schemaWriter.WriteAttributeString("name", loadedObj.m_Name);
							schemaWriter.WriteAttributeString("date", loadedObj.m_TimeStamp.ToString());
							schemaWriter.WriteString(CmnFunctions.EncodeToBase64(loadedObj.m_FileContent));
							schemaWriter.WriteEndElement();
                        }
                    }
					schemaWriter.WriteEndElement();
                }

				// End the file
				schemaWriter.WriteEndElement();
				schemaWriter.WriteEndElement();

				// Finish off the document
				schemaWriter.Flush();
				schemaWriter.Close();
			}

			xmlStream.Position = 0;

			using(StreamReader reader = new StreamReader(xmlStream))
            {
				retXmlString = reader.ReadToEnd();
            }

			return retXmlString;
		}

		/// <summary>
		/// Writes the whole document in one pass. The root comes first, then a form element that
		/// stays open around every test element and the SubformList, then the closing tags. The
		/// returned stream is still open and positioned at its end, so callers must rewind it or
		/// use ToArray.
		/// </summary>
		public MemoryStream CreatePrilelixXmlStream()
        {
			MemoryStream xmlStream = new MemoryStream();
			// The loop over VarType walks the integers from 0 to this count minus 1 and names each
			// element with Enum.GetName, so it relies on the enum's values running contiguously
			// from 0. Every test gets one element per VarType in numeric order, empty ones
			// included. Each variable lands under its own type regardless of the order in which it
			// was added.
			int varTypeCount = Enum.GetValues(typeof(VarType)).Length;
			string tagNodeName = "tag";
			string arrayNodeName = "array";
			string arrayItemNodeName = "arrayitem";
			// CloseOutput keeps its default of false, so closing the writer flushes the XML but
			// leaves xmlStream open for the caller.
			XmlWriterSettings schemaValidationSettings = new XmlWriterSettings
			{
				Indent = true,
				IndentChars = "\t",
				Encoding = Encoding.UTF8,
			};

			using(XmlWriter schemaWriter = XmlWriter.Create(xmlStream, schemaValidationSettings))
			{
				// Begin the document
				schemaWriter.WriteStartDocument();
				schemaWriter.WriteStartElement("raldavo.testdata");
				schemaWriter.WriteAttributeString("version", "1.0");
				schemaWriter.WriteAttributeString("fileformat", this.FileFormat.ToString());
				schemaWriter.WriteAttributeString("pdbversion", this.PrilelixVersion);

				// Asset header
				schemaWriter.WriteStartElement("form");
				schemaWriter.WriteAttributeString("name", this.AssetHeader.FormName);
				schemaWriter.WriteAttributeString("devguid", this.AssetHeader.FormGuid);
				schemaWriter.WriteAttributeString("eqguid", this.AssetHeader.AssetGuid);
				
				if(this.AssetHeader.AssetModDate.HasValue)
				{
					// The invariant culture keeps the date separators fixed whatever the machine's
					// settings. The test date below uses the same format, and a test with no date
					// gets an empty attribute.
					schemaWriter.WriteAttributeString("moddate", this.AssetHeader.AssetModDate.Value.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture));
				}

				// Result headers
				foreach(var resultHeader in this.ResultHeaders)
				{
					schemaWriter.WriteStartElement("test");
					schemaWriter.WriteAttributeString("date", (resultHeader.TestDate.HasValue ? resultHeader.TestDate.Value.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture) : ""));
					schemaWriter.WriteAttributeString("resultsguid", resultHeader.ResultGuid);
					// The format is written as the enum's integer value, not its name.
					schemaWriter.WriteAttributeString("numformat", ((int)resultHeader.DecimalFormat).ToString());

					// For each possible VarType
					for(int varTypeNdx = 0; varTypeNdx < varTypeCount; varTypeNdx++)
					{
						// Open the respective VarType node
						schemaWriter.WriteStartElement(Enum.GetName(typeof(VarType), varTypeNdx));

						// For each DataVar of the given VarType
						foreach(var dataVar in resultHeader.TagVars.Where(var => (int)var.VarType == varTypeNdx))
						{
							schemaWriter.WriteStartElement(tagNodeName);
							schemaWriter.WriteAttributeString("name", dataVar.TagName);
							schemaWriter.WriteAttributeString("type", Enum.GetName(typeof(DataType), dataVar.DataType));
							// Calling ToString uses the current culture, so a double such as 1.5
							// can appear as 1,5 on a machine that uses comma decimals. TagValue
							// has to be non-null here.
							schemaWriter.WriteString(dataVar.TagValue.ToString());
							schemaWriter.WriteEndElement();
						}

						// For each ArrayVar of the given VarType
						foreach(var arrayVar in resultHeader.ArrayVars.Where(var => (int)var.VarType == varTypeNdx))
						{
							// Within each VarType element, arrays follow after all the plain tags
							// of that type.
							schemaWriter.WriteStartElement(arrayNodeName);
							schemaWriter.WriteAttributeString("name", arrayVar.ArrayName);

							// For each ArrayItem within the ArrayVar.ArrayItems collection
							foreach(var arrayItem in arrayVar.ArrayItems)
							{
								schemaWriter.WriteStartElement(arrayItemNodeName);
								// Items are written in list order, and this index is each item's
								// Ndx, which AddArrayItem numbers from 1.
								schemaWriter.WriteAttributeString("index", arrayItem.Ndx.ToString());
								schemaWriter.WriteAttributeString("type", Enum.GetName(typeof(DataType), arrayItem.DataType));
								schemaWriter.WriteString(arrayItem.Value.ToString());
								schemaWriter.WriteEndElement();
							}

							// Close the array node for the current ArrayVar in the ResultHeader.Arrays collection
							schemaWriter.WriteEndElement();
						}

						// Close the current VarType node
						schemaWriter.WriteEndElement();
					}

					// Close the result node for the current ResultHeader in the this.ResultHeaders collection
					schemaWriter.WriteEndElement();
				}

				// Write the loaded subform documents
				if(this.LoadedSubformList.Count > 0)
				{
					// Because both constructors add an entry, Count is above zero by default, so
					// this element is written even when no other subform was added.
					schemaWriter.WriteStartElement("SubformList");
					foreach(PelneRix.SubformLoadedObj loadedObj in this.LoadedSubformList)
					{
						// Skips null entries and entries whose content is null, empty or
						// whitespace.
						if(loadedObj != null && !string.IsNullOrWhiteSpace(loadedObj.m_FileContent))
						{
							schemaWriter.WriteStartElement("SubformDefinition");
							schemaWriter.WriteAttributeString("name", loadedObj.m_Name);
							schemaWriter.WriteAttributeString("date", loadedObj.m_TimeStamp.ToString());
							// Content is written as Base64 of its UTF-8 bytes, so markup inside
							// the subform needs no XML escaping, and DecodeFromBase64 reverses it.
							schemaWriter.WriteString(CmnFunctions.EncodeToBase64(loadedObj.m_FileContent));
							schemaWriter.WriteEndElement();
						}
					}
					schemaWriter.WriteEndElement();
				}

				// End the file
				schemaWriter.WriteEndElement();
				// This call closes the raldavo.testdata root, and the call just above closes form.
				schemaWriter.WriteEndElement();

				// Finish off the document
				schemaWriter.Flush();
				schemaWriter.Close();
			}

			return xmlStream;
		}
		
		/// <summary>
		/// FileMode.Create replaces any existing file at the path. ToArray copies the buffer
		/// whatever the stream's position, so no rewind is needed here.
		/// </summary>
		public void WritePrilelixXml(string filePath)
		{
			MemoryStream xmlStream = CreatePrilelixXmlStream();

			using(FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite))
			{
				byte[] streamArray = xmlStream.ToArray();
				xmlStream.Close();
				fileStream.Write(streamArray, 0, streamArray.Length);
				// Passing true also asks the operating system to write its buffers through to disk
				// before the file is closed.
				fileStream.Flush(true);
			}
		}
		#endregion Finalization methods
	}
}
