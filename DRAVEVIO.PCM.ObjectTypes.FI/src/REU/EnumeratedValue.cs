/*
 * Lets a property grid show a property's value, and choose it, from a fixed list of
 * description/value pairs. An EnumeratedValue pairs a display text with a value,
 * EnumeratedValueList keeps such pairs in order, and EnumeratedValuesAttribute carries one list on
 * a property. SingleChoiceEditor reads that attribute from the edited property's descriptor and
 * fills a dropdown ListBox with the descriptions. It then returns the pair whose description was
 * clicked, while SingleChoiceConverter shows a pair as its description.
 * DynamicEnumeratedValuesAttribute instead holds a delegate that produces strings for a given data
 * structure object.
 */
using System;
using System.Collections;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;


namespace DRAVEVIO.PCM.ObjectTypes.FI.REU
{
    /// <summary>
    /// One ListBox is kept per editor instance and reused across EditValue calls. Subclasses fill
    /// it and must set editorService before showing it, because clicking any item closes the
    /// dropdown through that field.
    /// </summary>
    public abstract class ListboxEditor : UITypeEditor
    {
        protected ListBox listBox;
        protected IWindowsFormsEditorService editorService;

        public ListboxEditor()
        {
            listBox = new ListBox();

            // Handle an event from the ListBox to tell when the 
            // user is finished selecting a value. Wire this event 
            // to an event handler that close the dialog box.
            listBox.Click += new EventHandler(listBox_ItemSelected);
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // This UITypeEditor is to support multiple items 
            // that will be selected by using a DropDown control.
            return UITypeEditorEditStyle.DropDown;
        }

        /// <summary>
        /// The click that closes the list is also the click that selects the item, so EditValue
        /// finds the choice in SelectedItem once DropDownControl returns.
        /// </summary>
        private void listBox_ItemSelected(object sender, EventArgs e)
        {
            // Close the DropDown control...just like the Windows shell does all the time.
            editorService.CloseDropDown();
        }
    }

    public class SingleChoiceEditor : ListboxEditor
    {
        /// <summary>
        /// List: The value in the attribute must be used as a source list, where the attribute
        ///       references a parameter type that provides a list of values 
        /// </summary>
        /// <param name="context"></param>
        /// <param name="provider"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // The reused ListBox is cleared on each call so earlier items do not pile up. The
            // service is fetched each time so the close handler talks to the current grid session.
            listBox.Items.Clear();

            editorService = (IWindowsFormsEditorService) provider.GetService(typeof (IWindowsFormsEditorService));

            // Without an EnumeratedValuesAttribute on the edited property the dropdown stays
            // empty, nothing can be selected, and the base result is returned.
            EnumeratedValuesAttribute attribute=(EnumeratedValuesAttribute)context.PropertyDescriptor.Attributes[typeof (EnumeratedValuesAttribute)];
			if(attribute!=null)
			{
				foreach (EnumeratedValue v in attribute.Values)
                    listBox.Items.Add(v.Description);
			}

            // Blocks until the dropdown closes, either through a click on an item or because the
            // user leaves the list.
            editorService.DropDownControl(listBox);

            // The chosen description is matched back to its pair, and when descriptions repeat,
            // the first pair in list order wins. If nothing is selected, the base UITypeEditor
            // hands back the original value unchanged.
            if (listBox.SelectedItem != null)
            {
                string description = listBox.SelectedItem.ToString();
                foreach (EnumeratedValue v in attribute.Values)
                {
                    if (v.Description == description)
                    {
                        return v;
                    }
                }
            }

            return base.EditValue (context, provider, value);
        }
    }
    
    public class SingleChoiceDynamicEditor : ListboxEditor
    {
    }

	/// <summary>
	/// Only conversion to string is customised: an EnumeratedValue becomes its Description. Every
	/// other value or target type is left to the base converter.
	/// </summary>
	public class SingleChoiceConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof (string))
			{
				return true;
			}

            return base.CanConvertTo (context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof (string))
			{
				EnumeratedValue v = value as EnumeratedValue;
                if (v != null)
                {
                    return v.Description;
                }
			}

            return base.ConvertTo (context, culture, value, destinationType);
        }
    }


	/// <summary>
	/// The attributes make a property grid show a property of this type by Description and edit it
	/// with SingleChoiceEditor. ToString returns the text of Value instead, so the two can differ:
	/// description "On" with value 1 shows "On" in the grid, while ToString gives "1".
	/// </summary>
	[Serializable]
    [TypeConverter(typeof(SingleChoiceConverter))]
    [Editor(typeof(SingleChoiceEditor), typeof(UITypeEditor))]
    public class EnumeratedValue 
	{
		public string Description;
		public object Value; 
      
				public EnumeratedValue()
		{
		}

		public EnumeratedValue(string description, object value)
		{
			Description=description;
			Value=value;
		}

		public override string ToString()
		{
			return Convert.ToString(Value);
		}

	}

	/// <summary>
	/// Pairs keep their insertion order and duplicates are allowed; lookups by value return the
	/// first match.
	/// </summary>
	public class EnumeratedValueList : ICollection
	{
		private ArrayList arrayList=new ArrayList();

		public void Add(string description,object value)
		{
			arrayList.Add(new EnumeratedValue(description,value));
		}

		public EnumeratedValue this[int index]
		{
			get {return (EnumeratedValue)arrayList[index];}
		}

		/// <summary>
		/// A linear search compares each stored Value with Equals and returns null when none
		/// matches. An int argument resolves to the positional indexer above, so a lookup by an int
		/// value needs the argument typed as object.
		/// </summary>
		public EnumeratedValue this[object value]
		{
			get 
			{
				foreach(EnumeratedValue v in arrayList)
				{
					if (v.Value.Equals(value))
						return v;
				}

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
		 	return new Enumerator(this);
		}

		public object SyncRoot
		{
			get { return arrayList; }
		}

		public bool IsSynchronized
		{
			get { return arrayList.IsSynchronized;  }
		}

		public int Count
		{
			get { return arrayList.Count; }
		}

		/// <summary>
		/// Copies the EnumeratedValue objects themselves, not their descriptions or values.
		/// </summary>
		public void CopyTo(Array array,int index)
		{
			arrayList.CopyTo(array,index);
		}


		#region Enumerator
		private class Enumerator:IEnumerator
		{
			private EnumeratedValueList enumeratedValueList;
			private int index;

			public Enumerator(EnumeratedValueList enumeratedValueList)
			{
				this.enumeratedValueList=enumeratedValueList;
				// An index of -1 means before the first item. Current must not be read until
				// MoveNext has returned true, or the positional indexer receives -1 and the
				// ArrayList throws.
				index = -1;
			}

			public void Reset()
			{
				index = -1;
			}

			public object Current
			{
				get {return enumeratedValueList[index];}
			}
		
			/// <summary>
			/// With Count 2, index moves from -1 to 0 and from 0 to 1, returning true each time,
			/// then stays at 1 and returns false. Count is read on every call, so items added
			/// during enumeration are visited too.
			/// </summary>
			public bool MoveNext()
			{
				if (index < enumeratedValueList.Count-1)
				{
					index++;
					return true;
				}

			return false;
			}
		}
		#endregion
	}
	
	/// <summary>
	/// EnumeratedValueList is not a constant type, so this attribute cannot be written in
	/// square-bracket syntax. It has to be created in code and attached to a property descriptor,
	/// where SingleChoiceEditor looks for it.
	/// </summary>
	public class EnumeratedValuesAttribute:Attribute
	{
		private EnumeratedValueList list;

		public EnumeratedValuesAttribute(EnumeratedValueList list)
		{
			this.list=list;
		}

		public EnumeratedValueList Values
		{
			get {return list;}
		}

	}

	/// <summary>
	/// Yields the choice strings for one data structure object, so the list can depend on the
	/// object being edited.
	/// </summary>
	public delegate string[] GetDynamicEnumListContentsDelegate(DRAVEVIO.PCM.Data.IDataStructureObject dso);

	public class DynamicEnumeratedValuesAttribute:Attribute
	{
		private GetDynamicEnumListContentsDelegate getter;

		public DynamicEnumeratedValuesAttribute(GetDynamicEnumListContentsDelegate getter)
		{
			this.getter=getter;
		}

		/// <summary>
		/// Invokes the stored delegate on every request; nothing is cached between calls.
		/// </summary>
		public string[] GetValues(DRAVEVIO.PCM.Data.IDataStructureObject dso)
		{
			return getter(dso);
		}

	}
}
