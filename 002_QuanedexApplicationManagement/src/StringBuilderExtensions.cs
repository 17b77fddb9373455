/*
 * Appends a byte count in decimal units, dividing by 1000 until the value is at most 1000 or TB is
 * reached.
 */
using System.Linq;
using System.Text;

namespace Quanedex.ApplicationManagement;

public static class StringBuilderExtensions
{
    public static StringBuilder AppendSize(this StringBuilder sb, ulong value)
    {
        var sizeIndex = 0;
        var sizeFloat = (float)value;

        // Exactly 1000 stays '1000 B'; 1500 gives '1 KB' because B and KB are cut to whole
        // numbers, and 2500000 gives '2.5 MB' with one decimal in the current culture's format.
        while (sizeIndex < 4 && sizeFloat > 1000)
        {
            sizeFloat /= 1000f;
            sizeIndex++;
        }

        if (sizeIndex >= 2)
        {
            sb.Append(sizeFloat.ToString(@"#.#"));
        }
        else
        {
            sb.Append((int)sizeFloat);
        }

        sb.Append(' ');
            
        switch (sizeIndex)
        {
            case 0:
                sb.Append(@"B");
                break;
            case 1:
                sb.Append(@"KB");
                break;
            case 2:
                sb.Append(@"MB");
                break;
            case 3:
                sb.Append(@"GB");
                break;
            case 4:
                sb.Append(@"TB");
                break;
        }

        return sb;
    }
}
