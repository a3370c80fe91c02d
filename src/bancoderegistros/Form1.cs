/*
 * Simulates a 32-register bank feeding an ALU: A and B pick two registers, M picks B or the hex
 * immediate as second operand, and EX picks sign or zero extension of that immediate. The ALUOp
 * buttons choose add, subtract or or, or hand the choice to the function combo. Any input change
 * runs refreshAB, which recomputes the result and redraws the register list. WR writes textBoxC
 * into register C, and the result and B are published as ALUsh and Bsh.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using vacia;

namespace bancoderegistros
{
    public class Form1 : Form
    {
        public MyApplicationContext myappcontext;
        public PictureBox pictureBoxOFF;
        public GroupBox groupBoxFC;
        public RadioButton radioButton1, radioButton2, radioButton3, radioButton4, radioButton5, radioButton6;
        public CheckBox checkBox1, checkBox2;
        public Button buttonWR;
        public NumericUpDown numericUpDownA, numericUpDownB, numericUpDownC, numericUpDownM, numericUpDownEX;
        public Label labelcontrol1;
        public TextBox desplazamiento, textBoxC;
        public ComboBox comboBox1;
        public int ALUsh;
        public string Bsh;
        public bool actualizarCconALU, refrescaotro, tocarefrescar = true;
        /// <summary>
        /// Every index comes from a selector capped at 31, so it stays in range.
        /// </summary>
        int[] registros = new int[32];
        ListBox lista;
        Label labelALU;

        public Form1()
        {
            Text = "Banco de registros y ALU";
            ClientSize = new Size(460, 400);
            lista = this.Poner(new ListBox { Height = 380 }, 10, 10, 170);
            numericUpDownA = Numero("A", 10, 31);
            numericUpDownB = Numero("B", 40, 31);
            numericUpDownC = Numero("C", 70, 31);
            numericUpDownM = Numero("M", 100, 1);
            numericUpDownEX = Numero("EX", 130, 1);
            this.Poner(new Label { Text = "Desplazamiento" }, 300, 10, 150);
            desplazamiento = this.Poner(new TextBox(), 300, 35, 150);
            textBoxC = this.Poner(new TextBox(), 300, 70, 100);
            buttonWR = this.Poner(new Button { Text = "WR" }, 405, 70, 45);
            labelcontrol1 = this.Poner(new Label(), 300, 100, 150);
            comboBox1 = this.Poner(new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, 300, 130, 150);
            comboBox1.Items.AddRange(new object[] { "add", "sub", "and", "or" });
            comboBox1.SelectedIndex = 0;
            GroupBox aluop = this.Poner(new GroupBox { Text = "ALUOp", Height = 125 }, 190, 165, 130);
            radioButton1 = aluop.Poner(new RadioButton { Text = "00 suma", Checked = true }, 10, 20, 110);
            radioButton2 = aluop.Poner(new RadioButton { Text = "01 resta" }, 10, 45, 110);
            radioButton3 = aluop.Poner(new RadioButton { Text = "11 or" }, 10, 70, 110);
            radioButton4 = aluop.Poner(new RadioButton { Text = "10 funcion" }, 10, 95, 110);
            // The group starts hidden. Its ALU choice decides whether refreshAB writes the result
            // into textBoxC.
            groupBoxFC = this.Poner(new GroupBox { Text = "Fuente de C", Visible = false, Height = 75 }, 330, 165, 120);
            radioButton5 = groupBoxFC.Poner(new RadioButton { Text = "ALU", Checked = true }, 10, 20, 100);
            radioButton6 = groupBoxFC.Poner(new RadioButton { Text = "Memoria" }, 10, 45, 100);
            checkBox1 = this.Poner(new CheckBox { Text = "Hex registros" }, 190, 300, 130);
            checkBox2 = this.Poner(new CheckBox { Text = "Hex ALU" }, 330, 300, 120);
            labelALU = this.Poner(new Label { Height = 60 }, 190, 330, 230);
            pictureBoxOFF = this.Poner(new PictureBox { Visible = false }, 430, 370, 20);
            EventHandler cambio = (s, e) => { if (tocarefrescar) refreshAB(); };
            // C is left out because it only matters when WR is clicked.
            foreach (NumericUpDown numero in new[] { numericUpDownA, numericUpDownB, numericUpDownM, numericUpDownEX })
                numero.ValueChanged += cambio;
            // radioButton6 needs no handler: checking it unchecks radioButton5, whose event fires.
            foreach (RadioButton opcion in new[] { radioButton1, radioButton2, radioButton3, radioButton4, radioButton5 })
                opcion.CheckedChanged += cambio;
            checkBox1.CheckedChanged += cambio;
            checkBox2.CheckedChanged += cambio;
            desplazamiento.TextChanged += cambio;
            comboBox1.SelectedIndexChanged += cambio;
            buttonWR.Click += buttonWR_Click;
            refreshAB();
        }

        /// <summary>
        /// Adds a caption and a selector on one row. M and EX are capped at 1, the register
        /// selectors at 31.
        /// </summary>
        NumericUpDown Numero(string nombre, int y, int maximo)
        {
            this.Poner(new Label { Text = nombre }, 190, y, 30);
            return this.Poner(new NumericUpDown { Maximum = maximo }, 225, y, 60);
        }

        /// <summary>
        /// Hex always shows 8 digits, so -1 reads 0xFFFFFFFF.
        /// </summary>
        static string Valor(int valor, bool hex) => hex ? "0x" + valor.ToString("X8") : valor.ToString();

        void buttonWR_Click(object sender, EventArgs e)
        {
            // Non-hex text, such as "0x" alone, leaves the register unchanged.
            if (Hexadecimal.Lee(textBoxC.Text, out int valor))
            {
                registros[(int)numericUpDownC.Value] = valor;
                refreshAB();
            }
        }

        public void refreshAB()
        {
            int a = registros[(int)numericUpDownA.Value], b = registros[(int)numericUpDownB.Value];
            // An unreadable immediate marks the result invalid only when M is 1. The result is
            // still computed, from an immediate of 0.
            bool valido = Hexadecimal.Lee(desplazamiento.Text, out int inmediato) || numericUpDownM.Value == 0;
            // (short) keeps the low 16 bits signed, so FFFF gives -1 with EX 1 and 65535 with EX
            // 0.
            inmediato = numericUpDownEX.Value == 1 ? (short)inmediato : inmediato & 0xFFFF;
            int segundo = numericUpDownM.Value == 0 ? b : inmediato;
            // 0 add, 1 sub, 2 and, 3 or: comboBox1's order.
            int operacion = radioButton4.Checked ? comboBox1.SelectedIndex : radioButton2.Checked ? 1 : radioButton3.Checked ? 3 : 0;
            // For example, with R1 = 9 and R2 = 3, sub gives 6, and gives 1, or gives 11.
            ALUsh = operacion == 1 ? a - segundo : operacion == 2 ? a & segundo : operacion == 3 ? a | segundo : a + segundo;
            // Bsh is always hex, whatever the display checkboxes say.
            Bsh = Valor(b, true);
            // Only when actualizarCconALU is set and C's source is the ALU does the result
            // overwrite textBoxC. It shows "?" while the immediate is invalid.
            if (actualizarCconALU && radioButton5.Checked)
                textBoxC.Text = valido ? Valor(ALUsh, true) : "?";
            labelALU.Text = "A = " + Valor(a, checkBox2.Checked) + "\nB = " + Valor(b, checkBox2.Checked) + "\nALU = " + (valido ? Valor(ALUsh, checkBox2.Checked) : "?");
            lista.BeginUpdate();
            lista.Items.Clear();
            for (int i = 0; i < 32; i++)
                lista.Items.Add("R" + i + " = " + Valor(registros[i], checkBox1.Checked));
            lista.EndUpdate();
            // This is the same kind of flag as in the instruction window, left set for outside
            // code to see.
            refrescaotro = true;
        }
    }
}
