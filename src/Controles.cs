using System.Windows.Forms;

namespace vacia
{
    // Places a control at x, y with the given width inside padre, for the windows built in code.
    static class Controles
    {
        public static T Poner<T>(this Control padre, T control, int x, int y, int ancho) where T : Control
        {
            control.SetBounds(x, y, ancho, control.Height);
            padre.Controls.Add(control);
            return control;
        }
    }
}
