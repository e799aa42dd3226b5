/*
 * Builds the contact dialog, attaches a context holding the field values, and shows it modally.
 * Only an OK result copies those values into a contact, and the using block disposes the form
 * either way.
 */
using System.Windows.Forms;

using Norsavex.Windows.Forms;

namespace Norsavex.RCI.UI
{
	internal class AddressContactForm : FormBase
	{
		private AddressContactForm() :
			base( new LayoutDataProvider( typeof( AddressContactForm ) ) )
		{
		}

		public static bool Add( IWin32Window parent, int? id, string password, out Contact contact )
		{
			contact = null;

			using( AddressContactForm form = new AddressContactForm() )
			{
				AddressContactFormContext context = new AddressContactFormContext( form, id, password );
				form.AssignContext( context );

				if( DialogResult.OK == form.ShowDialog( parent ) )
				{
					// The contact is created only after OK, so on cancel the out parameter stays
					// null and Add returns false.
					contact = new Contact();
					context.Assign( contact );
				}

				return contact != null;
			}
		}

		public static bool Edit( IWin32Window parent, Contact contact )
		{
			using( AddressContactForm form = new AddressContactForm() )
			{
				// Edit seeds the context from the existing contact and writes back into that same
				// object only on OK.
				AddressContactFormContext context = new AddressContactFormContext( form, contact.Id, contact.Password, contact.Name, contact.Comment );
				form.AssignContext( context );

				if( DialogResult.OK == form.ShowDialog( parent ) )
				{
					context.Assign( contact );

					return true;
				}
			}

			return false;
		}
	}
}
