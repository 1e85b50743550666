using System;
using System.Collections;

/// <summary>
/// Orders CLongTermLog objects by ascending Hours; a null or any other type counts as int.MaxValue,
/// so it sorts last.
/// </summary>
internal class CLtlComparer : IComparer
{
    int IComparer.Compare(Object x, Object y)
    {
        int a = int.MaxValue, b = int.MaxValue;

        if (x != null)
        {
            // Exact type check, so a subclass of CLongTermLog also counts as int.MaxValue.
            if (x.GetType() == typeof(CLongTermLog))
            {
                a = (x as CLongTermLog).Hours;
            }
        }
        if (y != null)
        {
            if (y.GetType() == typeof(CLongTermLog))
            {
                b = (y as CLongTermLog).Hours;
            }
        }

        return a.CompareTo(b);
    }
}
