// Example host: the part of the host's property grid that a property's editor talks to: the
// context naming the edited property and the service that drops a control down under it. The
// user of this host picks the item at Pick as soon as a list drops down.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using DRAVEVIO.PCM.ObjectTypes.FI.REU;

namespace ExampleHost
{
	/// <summary>An object the grid edits, with one single-choice property.</summary>
	public class Setting
	{
		public EnumeratedValue Choice { get; set; }
	}

	public class PropertyGridContext : ITypeDescriptorContext, IWindowsFormsEditorService
	{
		private object instance;
		private PropertyDescriptor property;
		public int Pick;

		public PropertyGridContext(object instance, PropertyDescriptor property, int pick)
		{
			this.instance = instance;
			this.property = property;
			Pick = pick;
		}

		public IContainer Container { get { return null; } }
		public object Instance { get { return instance; } }
		public PropertyDescriptor PropertyDescriptor { get { return property; } }
		public bool OnComponentChanging() { return true; }
		public void OnComponentChanged() { }
		public object GetService(Type serviceType) { return serviceType == typeof(IWindowsFormsEditorService) ? this : null; }
		public void DropDownControl(Control control) { ((ListBox)control).SelectedIndex = Pick; }
		public void CloseDropDown() { }
		public DialogResult ShowDialog(Form dialog) { return dialog.ShowDialog(); }
	}
}
