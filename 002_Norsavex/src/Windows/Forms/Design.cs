// Namespace for design-time helpers; files import it, and it holds no types yet.
namespace Norsavex.Windows.Forms.Design
{
}
