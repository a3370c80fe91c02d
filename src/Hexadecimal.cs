using System.Globalization;

namespace vacia
{
    // Hand-typed fields: hex, with or without 0x; false (and 0) while the text is not hex.
    static class Hexadecimal
    {
        public static bool Lee(string texto, out int valor) => int.TryParse(texto.StartsWith("0x") ? texto.Substring(2) : texto, NumberStyles.HexNumber, null, out valor);
    }
}
