/*
 * Extension that formats a float with id-ID digit grouping and no decimals, so 1234567.8 gives
 * "1.234.568".
 */
using System.Globalization;

public static class TextFormat
{
    public static string CurrencyDigit(this float val)
    {
        NumberFormatInfo intForm = new CultureInfo("id-ID", false).NumberFormat;
        return val.ToString("n0", intForm);
    }

}
