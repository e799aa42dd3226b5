// Namespace for design-time helpers; files import it, and it holds no types.
namespace Norsavex.Windows.Forms.Design
{
}
