/*
 * Simulates a data memory: words live in a sparse dictionary keyed by address, and the list shows
 * the 128 words that start at a base address set through desviacion. The selected address is that
 * base plus the offset selector (0 to 127), and the offset also picks the highlighted row. WR
 * stores the hex in textBoxC at that address and redraws. Changing the offset, the base or the Hex
 * checkbox redraws too.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using vacia;

namespace MemDatos
{
    public class Form1 : Form
    {
        public MyApplicationContext myappcontext;
        public PictureBox pictureBoxOFF;
        public CheckBox checkBox1;
        public bool tocarefrescar = true, ignorar;
        public TextBox textBoxC;
        public Label binaryA, labelcontrolWM, labelcontrolRM;
        public Button buttonWR;
        public NumericUpDown numericUpDownA;
        /// <summary>
        /// Only written addresses get entries. Every other address reads as 0 through Leer.
        /// </summary>
        Dictionary<int, int> palabras = new Dictionary<int, int>();
        ListBox lista;
        int inicio;

        /// <summary>
        /// Setting the base redraws at once. For example, base 128 with offset 5 selects address
        /// 133 (0x85).
        /// </summary>
        public int desviacion
        {
            get { return inicio; }
            set { inicio = value; Refresca(); }
        }

        public string salidaMem => "0x" + Leer(direccion).ToString("X8");

        int direccion => inicio + (int)numericUpDownA.Value;

        public Form1()
        {
            Text = "Memoria de datos";
            ClientSize = new Size(400, 330);
            lista = this.Poner(new ListBox { Height = 310 }, 10, 10, 200);
            this.Poner(new Label { Text = "Desplazamiento" }, 220, 10, 100);
            numericUpDownA = this.Poner(new NumericUpDown { Maximum = 127 }, 325, 10, 60);
            binaryA = this.Poner(new Label(), 220, 40, 170);
            textBoxC = this.Poner(new TextBox(), 220, 70, 110);
            buttonWR = this.Poner(new Button { Text = "WR" }, 335, 70, 50);
            labelcontrolWM = this.Poner(new Label(), 220, 100, 80);
            labelcontrolRM = this.Poner(new Label(), 305, 100, 80);
            checkBox1 = this.Poner(new CheckBox { Text = "Hex" }, 220, 130, 80);
            pictureBoxOFF = this.Poner(new PictureBox { Visible = false }, 370, 300, 20);
            // While tocarefrescar is false, offset changes skip the redraw.
            numericUpDownA.ValueChanged += (s, e) => { if (tocarefrescar) Refresca(); };
            checkBox1.CheckedChanged += (s, e) => Refresca();
            // Typing turns WR light green unless ignorar is set.
            textBoxC.TextChanged += (s, e) => { if (!ignorar) buttonWR.BackColor = Color.LightGreen; };
            buttonWR.Click += buttonWR_Click;
            Refresca();
        }

        int Leer(int direccion)
        {
            // On a miss TryGetValue leaves valor at 0, so unwritten memory reads as zero.
            palabras.TryGetValue(direccion, out int valor);
            return valor;
        }

        void buttonWR_Click(object sender, EventArgs e)
        {
            // Text that is not hex, such as "x", leaves memory untouched. "22" is read as hex, so
            // it stores 34.
            if (Hexadecimal.Lee(textBoxC.Text, out int valor))
            {
                palabras[direccion] = valor;
                Refresca();
            }
        }

        // The 128 words from desviacion, the picked one selected.
        void Refresca()
        {
            lista.BeginUpdate();
            lista.Items.Clear();
            for (int i = inicio; i < inicio + 128; i++)
                lista.Items.Add("0x" + i.ToString("X8") + ": " + (checkBox1.Checked ? "0x" + Leer(i).ToString("X8") : Leer(i).ToString()));
            // The offset, 0 to 127, always falls inside the 128 rows just added.
            lista.SelectedIndex = (int)numericUpDownA.Value;
            lista.EndUpdate();
        }
    }
}
