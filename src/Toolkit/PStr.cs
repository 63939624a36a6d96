/*
 * Chains appends into one string: b() makes a builder, each a() appends a value and returns the
 * same builder, and e() gives the text.
 */
using System.Text;

namespace Toolkit
{
    /// <summary>A string builder: PStr.b().a(x).a(y).e().</summary>
    public class PStr
    {
        StringBuilder sb = new StringBuilder();

        public static PStr b()
        {
            return new PStr();
        }

        public PStr a(object value)
        {
            sb.Append(value);
            return this;
        }

        public string e()
        {
            return sb.ToString();
        }
    }
}
