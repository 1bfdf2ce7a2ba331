/*
 * Holds value and description pairs for property editing. EnumeratedValue pairs a shown
 * description with a stored value. EnumeratedValueList keeps these pairs in the order they were
 * added and finds them by position or by value. The two attributes attach either a fixed list or a
 * delegate that works out the valid strings from the data structure object being edited.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design; //added for controling the appearence of editors
using System.Windows.Forms; //added for displaying message boxes
using System.Drawing; //able to use resources and pictures
using System.Resources; //able to use the PCM-provided resources system

using DRAVEVIO.FI.ObjectTypeCommon;
using DRAVEVIO.FI.ObjectTypeCommon.Exceptions;

using DRAVEVIO.PCM;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.ObjectTypes.FI;
using DRAVEVIO.PCM.ObjectTypes.FI.REU;
using DRAVEVIO.PCM.ProjectDataServer;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.FI.REU
{
	[Serializable]
	[Editor(typeof(SingleChoiceEditor), typeof(UITypeEditor))]
	[TypeConverter(typeof(SingleChoiceConverter))]
	public class EnumeratedValue
	{
		public string Description;
		public object Value;

		public EnumeratedValue()
		{
		}

		public EnumeratedValue(string description, object value)
		{
			this.Description = description;
			this.Value = value;
		}

		override public string ToString()
		{
			// Returns the text of Value, not Description, so the value is what appears as the
			// item's text; a null Value gives "".
			return Convert.ToString(this.Value);
		}
	}

	public class EnumeratedValueList : ICollection
	{
		private ArrayList arrayList = new ArrayList();

		public void Add(string description, object value)
		{
			this.arrayList.Add( new EnumeratedValue(description,value) );
		}

		public EnumeratedValue this [int index]
		{
			get
			{
				return (EnumeratedValue)arrayList[index];
			}
		}

		public EnumeratedValue this [object value]
		{
			get
			{
				// Linear search using Equals on each stored value; with duplicate values the first
				// one added wins, and a stored null Value throws.
				foreach (EnumeratedValue item in arrayList)
					if (item.Value.Equals(value))
						return item;
				// No match gives null rather than an exception, so callers must check for null.
				return null;
			}
		}

		public string GetDescription(int index)
		{
			return this[index].Description;
		}

		public object GetValue(int index)
		{
			return this[index].Value;
		}

		public IEnumerator GetEnumerator()
        {
			// The enumerator keeps a reference to this list, not a copy, and reads Count on every
			// MoveNext, so items added during enumeration are still reached.
			return new Enumerator(this);
        }

		///#ICollection properties
		public object SyncRoot
		{
			get
			{
				return arrayList;
			}
		}
			
		public bool IsSynchronized
		{
			get
			{
				return arrayList.IsSynchronized;
			}
		}
			
		public int Count
		{
			get
			{
				return arrayList.Count;
			}
		}
		///#ICollection properties end

		///#ICollection methods
		public void CopyTo(Array array, int index)
		{
			// Copies the EnumeratedValue objects themselves, not their descriptions or values.
			arrayList.CopyTo(array,index);
		}
		///#ICollection methods end

		private class Enumerator : IEnumerator
        {
			private EnumeratedValueList enumeratedValueList;
			private int index;

            public Enumerator(EnumeratedValueList enumeratedValueList)
            {
                this.enumeratedValueList = enumeratedValueList;
				// Starting at -1 makes the first MoveNext land on item 0; reading Current before
				// that fails on the list's indexer.
				this.index = -1;
            }

            public void Reset()
            {
				this.index = -1;
            }

            public object Current
            {
                get
                {
					return this.enumeratedValueList[index];
                }
            }

            public bool MoveNext()
            {
                // With Count 3 the index goes -1, 0, 1, 2, then 2 < 2 stops it; an empty list
                // gives -1 < -1, so nothing is returned.
                if (index < this.enumeratedValueList.Count-1)
                {
                    ++index;
                    return true;
                }
				return false;
            }
        }
	}

	/// <summary>
	/// This parameter is used to annotate a data structure field with 
	/// enumerated values. 
	/// </summary>
	public class EnumeratedValuesAttribute : Attribute
	{
		private EnumeratedValueList list;

		public EnumeratedValuesAttribute(EnumeratedValueList list)
		{
			this.list = list;
		}

		public EnumeratedValueList Values
		{
			get
			{
				return this.list;
			}
		}
	}

	/// <summary>
	/// This parameter is used to annotate a data structure field with dynamic 
	/// enumerated values. The valid values depend on other parameters of the
	/// data structure. The valid values are retrieved by a method.
	/// </summary>
	public class DynamicEnumeratedValuesAttribute : Attribute
	{
		private GetDynamicEnumListContentsDelegate getter;

		public DynamicEnumeratedValuesAttribute(GetDynamicEnumListContentsDelegate getter)
		{
			this.getter = getter;
		}

		public string[] GetValues(IDataStructureObject dso)
		{
			// The getter runs on every call, so the result follows the current state of dso and
			// nothing is cached.
			return this.getter(dso);
		}
	}
}
