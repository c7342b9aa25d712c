using System;

namespace ZipStudio
{
	// This object class lets me decide if a FileItem is a MiscFiles file or not.
	public class FileItem
	{
		private bool _miscFileItem = false;
		private object _item = null;
		public FileItem(object Item)
		{
			this.Item = Item;
			if (Item is EnvDTE.ProjectItem == true)
			{
				try
				{
					// ContainingProject can throw for some items, so any failure leaves
					// MiscFileItem false.
					EnvDTE.Project P = (Item as EnvDTE.ProjectItem).ContainingProject;
					if (P != null)
					{
						// Files opened outside any project belong to this special project; only
						// those are flagged.
						if (P.UniqueName == "<MiscFiles>")
						{
							this.MiscFileItem = true;
						}
					}
				}
				catch (Exception)
				{
				}
			}
		}

		public bool MiscFileItem
		{
			set
			{
				_miscFileItem = value;
			}
			get
			{
				return _miscFileItem;
			}
		}

		public object Item
		{
			set
			{
				_item = value;
			}
			get
			{
				return _item;
			}
		}
	}
}
