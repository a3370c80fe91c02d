/*
 * Computes the next PC for four cases: sequential, branch not taken, branch taken and jump. It
 * counts either in bytes (step 4) or in words (step 1). Any change to the three hex fields, the
 * case or the unit recomputes through calcula, unless tocarefrescar is cleared.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using vacia;

namespace siguientePC
{
    public class Form1 : Form
    {
        public MyApplicationContext myappcontext;
        public PictureBox pictureBoxOFF;
        public TextBox textBox1, textBox2, textBox3;
        public ComboBox comboBox1;
        public RadioButton radioButton1, radioButton2;
        public bool tocarefrescar = true;
        Label resultado;

        public Form1()
        {
            Text = "Siguiente PC";
            ClientSize = new Size(300, 200);
            textBox1 = Campo("PC", 10);
            textBox2 = Campo("Desplazamiento", 40);
            textBox3 = Campo("Destino", 70);
            comboBox1 = this.Poner(new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, 10, 100, 280);
            comboBox1.Items.AddRange(new object[] { "PC+1", "beq no tomado", "beq tomado", "j" });
            comboBox1.SelectedIndex = 0;
            radioButton1 = this.Poner(new RadioButton { Text = "Bytes (+4)", Checked = true }, 10, 130, 130);
            radioButton2 = this.Poner(new RadioButton { Text = "Palabras (+1)" }, 150, 130, 140);
            this.Poner(new Label { Text = "Siguiente PC" }, 10, 165, 100);
            resultado = this.Poner(new Label(), 110, 165, 180);
            pictureBoxOFF = this.Poner(new PictureBox { Visible = false }, 270, 175, 20);
            EventHandler cambio = (s, e) => { if (tocarefrescar) calcula(); };
            textBox1.TextChanged += cambio;
            textBox2.TextChanged += cambio;
            textBox3.TextChanged += cambio;
            comboBox1.SelectedIndexChanged += cambio;
            radioButton1.CheckedChanged += cambio;
            radioButton2.CheckedChanged += cambio;
            calcula();
        }

        TextBox Campo(string nombre, int y)
        {
            this.Poner(new Label { Text = nombre }, 10, y, 100);
            return this.Poner(new TextBox(), 110, y, 180);
        }

        // Next PC for the chosen case; a field the case needs that is not hex shows "?".
        public void calcula()
        {
            // paso scales the offset and the jump target as well as the sequential step.
            int caso = comboBox1.SelectedIndex, paso = radioButton2.Checked ? 1 : 4, pc = 0, desplazamiento = 0, destino = 0;
            // Each case reads only the fields it needs. A jump needs only Destino, a taken branch
            // needs PC and Desplazamiento, and the other two cases need only PC.
            bool valido = caso == 3 ? Hexadecimal.Lee(textBox3.Text, out destino) : Hexadecimal.Lee(textBox1.Text, out pc) && (caso != 2 || Hexadecimal.Lee(textBox2.Text, out desplazamiento));
            // Cases 0 and 1 leave desplazamiento at 0, so both give PC + step. With PC 0x10 and
            // offset FFFE (-2), words give 16+1-2 = 0xF and bytes give 16+4-8 = 0xC. A jump to 7
            // in bytes gives 0x1C.
            int siguiente = caso == 3 ? destino * paso : pc + paso + (short)desplazamiento * paso;
            resultado.Text = valido ? "0x" + siguiente.ToString("X8") : "?";
        }
    }
}
