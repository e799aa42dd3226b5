/*
 * Nested configuration section that answers every key lookup through the parent it was given in
 * Init, so arguments bound at the root reach it.
 */
namespace Norsavex.RCI.Configuration
{
  public abstract class ChildSection : Section
  {
    private Section parent;

    public override string GetValue(string key)
    {
      return parent?.GetValue(key);
    }

    public override bool HasKey(string key)
    {
      return parent?.HasKey(key) ?? false;
    }

    public void Init(Section parent)
    {
      this.parent = parent;
      InitCore();
    }
  }
}
