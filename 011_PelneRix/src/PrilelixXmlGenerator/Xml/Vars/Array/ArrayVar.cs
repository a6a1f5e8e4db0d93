/*
 * ArrayItem pairs a value with a position and a DataType taken from the value's runtime type, and
 * ArrayVar keeps a named list of these under one VarType. Every add path goes through
 * AddArrayItem, which numbers each item as the list's current count plus one. Indexes therefore
 * start at 1 and rise in insertion order, and PrilelixXmlDoc writes them as the index attribute.
 */
using static PelneRix.PrilelixVarClasses.PrilelixXmlFolder.PrilelixXmlGenerator;
using PrilelixXmlGenerator.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrilelixXmlGenerator.Xml.Vars.Array
{
	/// <summary>
	/// Class that holds a single indexed array item
	/// </summary>
	public class ArrayItem
	{
		#region Public Properties
		public int Ndx { get; set; }
		public object Value { get; set; }
		public DataType DataType { get; set; }
		#endregion Public Properties

		#region Constructors and Methods
		/// <summary>
		/// Leaves Ndx at -1 and Value null, a state AddArrayItem never produces.
		/// </summary>
		public ArrayItem() { this.Ndx = -1; }
		public ArrayItem(int ndx, object value)
		{
			this.Ndx = ndx;
			this.Value = value;
			// DataType is fixed at construction, so assigning Value later leaves it unchanged.
			this.DataType = CmnFunctions.GetDataTypeFromObject(value);
		}
		#endregion Constructors and Methods
	}

	/// <summary>
	/// Class that holds and orders a list of ArrayItems
	/// </summary>
	public class ArrayVar
	{
		#region Public Properties
		public string ArrayName { get; set; }
		public VarType VarType { get; set; }
		public List<ArrayItem> ArrayItems { get; set; }
		#endregion Public Properties

		#region Constructors and Methods
		public ArrayVar(string name, VarType varType)
		{
			this.ArrayName = name;
			this.VarType = varType;
			this.ArrayItems = new List<ArrayItem>();
		}
		public ArrayVar(string name, VarType varType, object arrayItem)
		{
			this.ArrayName = name;
			this.VarType = varType;
			this.ArrayItems = new List<ArrayItem>();
			AddArrayItem(arrayItem);
		}
		
		public ArrayVar(string name, VarType varType, List<object> arrayItems)
		{
			this.ArrayName = name;
			this.VarType = varType;
			this.ArrayItems = new List<ArrayItem>();
			// A null list throws here, while an empty one yields an array with no items.
			foreach(object item in arrayItems)
			{
				AddArrayItem(item);
			}
		}

		public void AddArrayItem(object item) { this.ArrayItems.Add(new ArrayItem((this.ArrayItems.Count + 1), item)); }
		public void AddArrayItems(List<object> arrayItems)
        {
			foreach(object item in arrayItems)
            {
				AddArrayItem(item);
            }
        }
		
		/// <summary>
		/// Replaces the list with a new sorted copy. OrderBy is stable, so items that share an Ndx
		/// keep their relative order.
		/// </summary>
		public void OrderArrayItemByIndex() { this.ArrayItems = this.ArrayItems.OrderBy(item => item.Ndx).ToList(); }
		#endregion Constructors and Methods
	}
}
