using System;
using System.Collections;
using DRAVEVIO.PCM.ProjectDataServer;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;

namespace PST
{
	/// <summary>
	/// This defines a menu item in the tree view.
	/// </summary>
	public class ParameterMenu : IParameterMenu
	{
		private string		menuName			= "";			//The name of the menu
		private string		menuCaption			= "";			//The caption of the menu
		/// <summary>
		/// Null means the menu opens nothing; the builder sets it only for nodes carrying a usable
		/// "link" attribute.
		/// </summary>
		private string		linkedParameter		= null;			//The parameter linked to the menu
		private ArrayList	menuItems			= new ArrayList();	//Contains an arraylist of parametermenus
		private IParameterMenu	parent			= null;			//The parent of the current menu

		#region Constructor
		/// <summary>
		/// Constructor
		/// Creates a new menu with the specified name.
		/// </summary>
		/// <param name="name"></param>
		public ParameterMenu(string name)
		{ 
			this.menuName = name;
		}
		#endregion
	
		#region method for managing submenu
		/// <summary>
		/// This method adds a new menu to the arraylist
		/// </summary>
		/// <param name="newMenu">the new sub menu that will be added</param>
		/// <returns>void</returns>

		public void addMenu(IParameterMenu newMenu)
		{
			// The null check guards the list even though the field initialiser always creates it,
			// so a menu always accepts children.
			if (this.menuItems == null)
				this.menuItems = new ArrayList();
			this.menuItems.Add(newMenu);
		}


		/// <summary>
		/// This method returns an Array of menus stored in Item Array for the menu
		/// </summary>
		/// <returns>An array of menus</returns>
		public IParameterMenu[] Menus
		{
			get
			{
				// A fresh typed array is built on each call, so callers changing the array do not
				// change the stored children.
				return (IParameterMenu[])this.menuItems.ToArray(typeof(IParameterMenu));
			}
		}
		#endregion
	
		#region properties
		/// <summary>
		/// Returns the menu name in an string format
		/// </summary>		
		/// <returns>menu name</returns>
		public string Name
		{
			get
			{
				return this.menuName;
			}
		}


		/// <summary>
		/// The parent of the menu
		/// </summary>
		public IParameterMenu Parent
		{
			get
			{
				// Reading a field cannot throw, so the catch never runs and the getter always
				// returns the stored parent.
				try
				{
					return this.parent;
				}
				catch
				{
					return null;
				}
			}
			set
			{
				this.parent = value;
			}
		}

        /// <summary>
		/// Holds the parameter linked to the menu, or null if the menu has no link
		/// </summary>
		public string LinkedParameter
		{
			get
			{
				return this.linkedParameter;
			}
			set
			{
				this.linkedParameter = value;
			}
		}

        /// <summary>
		/// Holds the containt of a parameter menu caption
		/// </summary>
		public string Caption
		{
			get
			{
				return this.menuCaption;
			}
			set
			{
				this.menuCaption = value;
			}
		}
		#endregion
	} //End of public class ParameterMenu

}
