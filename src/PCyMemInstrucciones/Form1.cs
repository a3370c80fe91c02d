/*
 * Simulates the program counter and instruction memory: each line of the multiline box is one
 * instruction word in hex, addressed by its line number. Moving the PC with the buttons, or
 * changing the program or a display option, runs Decodifica. Decodifica fetches the word at PCVal
 * and splits it into opcode, register fields, control bits and immediate, which it publishes in
 * public fields. Paso and Reset do no work here: they only set the context's Tag.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using vacia;

namespace PCyMemInstrucciones
{
    public class Form1 : Form
    {
        public MyApplicationContext myappcontext;
        public PictureBox pictureBoxOFF;
        public CheckBox checkBox1, cbDecoder, flagZ;
        public Button button1, button2, button3;
        public bool refrescaotro, tocarefrescar;
        public int OPCODE, RF1, RF2, RD, MUX, EX, FUNCIDX;
        public string INM;
        public long PCVal;
        TextBox programa;
        Label labelPC, labelDecoder;
        int palabra;

        public Form1()
        {
            Text = "PC y memoria de instrucciones";
            ClientSize = new Size(420, 330);
            programa = this.Poner(new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical, Height = 310 }, 10, 10, 150);
            labelPC = this.Poner(new Label { Height = 45 }, 170, 10, 240);
            labelDecoder = this.Poner(new Label { Height = 90 }, 170, 60, 240);
            checkBox1 = this.Poner(new CheckBox { Text = "Binario" }, 170, 160, 110);
            cbDecoder = this.Poner(new CheckBox { Text = "Decodificador" }, 290, 160, 120);
            flagZ = this.Poner(new CheckBox { Text = "Z" }, 170, 190, 110);
            button1 = this.Poner(new Button { Text = "PC+1" }, 170, 220, 75);
            button2 = this.Poner(new Button { Text = "Salto" }, 250, 220, 75);
            button3 = this.Poner(new Button { Text = "PC=0" }, 330, 220, 75);
            pictureBoxOFF = this.Poner(new PictureBox { Visible = false }, 390, 300, 20);
            button1.Click += (s, e) => Mueve(PCVal + 1);
            // Opcode 7 jumps to the absolute low 16 bits. Other opcodes treat the low 16 bits as a
            // signed offset from PC+1, so 0xFFFE at PC 5 gives 4.
            button2.Click += (s, e) => Mueve(OPCODE == 7 ? palabra & 0xFFFF : PCVal + 1 + (short)palabra);
            button3.Click += (s, e) => Mueve(0);
            this.Poner(new Button { Text = "Paso" }, 170, 255, 75).Click += (s, e) => myappcontext.Tag = 1011;
            this.Poner(new Button { Text = "Reset" }, 250, 255, 75).Click += (s, e) => myappcontext.Tag = 1000;
            EventHandler decodifica = (s, e) => Decodifica();
            programa.TextChanged += decodifica;
            checkBox1.CheckedChanged += decodifica;
            cbDecoder.CheckedChanged += decodifica;
            flagZ.CheckedChanged += decodifica;
            Decodifica();
        }

        void Mueve(long pc)
        {
            PCVal = pc;
            Decodifica();
        }

        // Reads the word at PCVal (an empty, missing or non-hex line is 0) and splits it into fields.
        void Decodifica()
        {
            string[] lineas = programa.Lines;
            // A failed parse leaves palabra at 0. A "0x" prefix is not accepted here.
            int.TryParse(PCVal >= 0 && PCVal < lineas.Length ? lineas[PCVal] : "", NumberStyles.HexNumber, null, out palabra);
            // Words with the top bit set, like E0000007, parse as negative, and the masks strip
            // the sign bits the shifts copy in. For example, 0x20080005 gives OPCODE 1, RF1 0, RF2
            // 1 and immediate 5.
            OPCODE = (palabra >> 29) & 7;
            RF1 = (palabra >> 24) & 31;
            RF2 = (palabra >> 19) & 31;
            // Only opcode 0 takes its destination from bits 18..14. Every other opcode reuses RF2.
            RD = OPCODE == 0 ? (palabra >> 14) & 31 : RF2;
            MUX = OPCODE == 0 || OPCODE == 6 ? 0 : 1;
            EX = OPCODE == 4 || OPCODE == 5 ? 0 : 1;
            FUNCIDX = palabra & 3;
            INM = Convert.ToString(palabra & 0xFFFF, 2).PadLeft(16, '0');
            labelPC.Text = "PC = 0x" + PCVal.ToString("X8") + "\n" + (checkBox1.Checked ? Convert.ToString(palabra, 2).PadLeft(32, '0') : "0x" + palabra.ToString("X8"));
            labelDecoder.Text = string.Format("OPCODE {0}  INM {7}\nRF1 {1}  RF2 {2}  RD {3}\nMUX {4}  EX {5}  FUNC {6}", OPCODE, RF1, RF2, RD, MUX, EX, FUNCIDX, INM);
            labelDecoder.Visible = cbDecoder.Checked;
            // The flag is left set for outside code to see. The tests keep ticking while it is
            // true.
            refrescaotro = true;
        }
    }
}
