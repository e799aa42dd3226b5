/*
 * Caches one boxed object for each ThreeState value, exposed as True (First), False (Second) and
 * Indeterminate (Third).
 */
namespace Norsavex.Windows.Forms;

using System;

public static class ThreeStateBoxes
{
    public static readonly object True = ThreeState.First;
    public static readonly object False = ThreeState.Second;
    public static readonly object Indeterminate = ThreeState.Third;

    /// <summary>
    /// Values outside the three members throw ArgumentOutOfRangeException.
    /// </summary>
    public static object Box(this ThreeState threeState)
    {
        switch (threeState) {
        case ThreeState.First:
            return True;

        case ThreeState.Second:
            return False;

        case ThreeState.Third:
            return Indeterminate;

        default:
            throw new ArgumentOutOfRangeException("threeState");
        }
    }
}
