/*
 * Maps address-book nodes to icons: contacts get an online or offline computer image, other nodes
 * get a folder, and keys that are not nodes get null. ImageSize reports the folder image's size
 * for every image.
 */
using System.Drawing;

using Norsavex.Windows.Forms;

namespace Norsavex.RCI.UI
{
	internal class AddressBookImageProvider : IImageProvider
	{
		/// <summary>
		/// Width that the tree renderer carves out of the glyph area to draw a contact's
		/// online-status dot.
		/// </summary>
		public const int IndicatorWidth = 10;

		private readonly Image folder;
		private readonly Image computerOnline;
		private readonly Image computerOffline;
		private Size imageSize;

		public AddressBookImageProvider()
		{
			folder = ConnectFormImages.Folder;
			computerOnline = ConnectFormImages.ComputerOnline;
			computerOffline = ConnectFormImages.ComputerOffline;
			imageSize = folder.Size;
		}

		public Size ImageSize
		{
			get
			{
				return imageSize;
			}
		}

		public Image GetImageFor( object key )
		{
			if( key is Node )
			{
				Contact contact = key as Contact;
				if( contact != null )
				{
					if( !contact.Online )
					{
						return computerOffline;
					}

					return computerOnline;
				}
				else
				{
					return folder;
				}
			}

			return null;
		}
	}
}
