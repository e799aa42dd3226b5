namespace Norsavex.RCI.Input
{
    /// <summary>
    /// Turns a keyboard action into the input records passed to the system.
    /// </summary>
    interface IKeyboardInput
    {
        NativeMethods.INPUT[] ToInputs();
    }
}
