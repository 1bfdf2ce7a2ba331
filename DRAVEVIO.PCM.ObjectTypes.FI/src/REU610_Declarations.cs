/*
 * Declares the nested enums behind the IEDType and RevisionREU610 properties, a category attribute
 * that localizes property categories, and the per-instance fields. Those fields hold the kernel,
 * the importer, the wizards, the cached property descriptors and the per-IED setting group table.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;

using Crownwood.DotNetMagic.Controls;

using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.REU;

namespace DRAVEVIO.PCM.ObjectTypes.FI
{
	public partial class REU610
	{
		#region DECLARATIONS

		#region PCMInterfaces decalarations 

		/// <summary>
		/// Hardware configuration type of the RE610.
		/// </summary>
		[System.Flags]
			[Editor(typeof(SingleChoiceEditor), typeof(ListboxEditor))]
			public enum REUType : int
		{
			/// <summary>
			/// RE610
			/// </summary>
			REU610 = 1,
		}

		/// <summary>
		/// Hardware revision of the RE610.
		/// </summary>
		public enum REU610Revision : int
		{
			/// <summary>
			/// The only revision, and therefore the default value of revisionREU610.
			/// </summary>
			C = 2,
		}

		/// <summary>
		/// Category names are looked up in the static resourceManager. When the lookup gives null,
		/// CategoryAttribute keeps the name passed in.
		/// </summary>
		[AttributeUsage(System.AttributeTargets.Property)]
		internal class LocalizableCategoryAttribute : CategoryAttribute
		{
			public LocalizableCategoryAttribute(string name) : base(name)
			{
			}
			protected override string GetLocalizedString(string val)
			{		
				return resourceManager.GetString(val);
			}
		}

		#endregion

		//Hardware configuration properties

		private DRAVEVIO.FI.ConfigurationWizardAvanti.ConfigurationWizardAvanti configurationWizardAvanti;
		/// <summary>
		/// Holds the last wizard dialog opened by StartWizard.
		/// </summary>
		private DRAVEVIO.PCM.PCMConfigurationWizard.PCMConfigurationWizard configWizard;

		/// <summary>
		/// Defaults to the only REUType member, whose value is 1.
		/// </summary>
		private REU610.REUType reuType = REU610.REUType.REU610;

		private REU610.REU610Revision revisionREU610 = REU610.REU610Revision.C;
		
		#endregion

		#region PRIVATE VARIABLES

		private long paramMemoryUsage = 0; //The amount of memory used, to detect memory leaks.

		/// <summary>
		/// Imports and exports the device configuration.
		/// </summary>
		private REU.Import import = new REU.Import();

		/// <summary>
		/// Stays null until Initialize or ObjectCreate sets it, and Dispose clears it again.
		/// </summary>
		private IPCMKernel kernel = null;

		/// <summary>
		/// Maps an IED GUID to a Hashtable that maps each linked parameter to a function GUID. The
		/// table belongs to one instance, so the filling GetMenu call and the reading call only
		/// share it on the same instance.
		/// </summary>
		private System.Collections.Hashtable activeGroupsReturned = new System.Collections.Hashtable();

		/// <summary>
		/// Holds the last result of GetProperties.
		/// </summary>
		private System.ComponentModel.PropertyDescriptorCollection properties = null;

		#endregion PRIVATE VARIABLES

	}	
}
