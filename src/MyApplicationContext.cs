/*
 * Runs four simulator forms side by side under one application context and drives them from a 20
 * ms timer. A command placed in Tag (1011 to step, 1000 to reset) is read on the next tick. A step
 * clicks the buttons chosen by ff1.OPCODE and flagZ. Otherwise, each tick copies values from ff1
 * into ff4 and ff2 when ff1.refrescaotro is set, then from ff2 into ff3 and back into ff1.flagZ
 * when ff2.refrescaotro is set. The f1 to f4 flags record which forms have closed so that no tick
 * touches them, and the thread ends once all four are closed.
 */
using System;
using System.Windows.Forms;
using PCyMemInstrucciones;
using bancoderegistros;
using MemDatos;
using siguientePC;
using System.Drawing;

namespace vacia
{
    public class MyApplicationContext : ApplicationContext
    {
        /// <summary>
        /// Marks the closed form's flag by reference comparison. The timer is disposed and the
        /// message loop ended only after all four forms have closed, so closing one form leaves the
        /// others running.
        /// </summary>
        void onFormClosed(object sender, EventArgs e)
        {
            if (sender == ff1)
                f1 = true;
            if (sender == ff2)
                f2 = true;
            if (sender == ff3)
                f3 = true;
            if (sender == ff4)
                f4 = true;
            if (f1 && f2 && f3 && f4)
            {
                t1.Dispose();
                ExitThread();
            }
        }
        private Timer t1 = new Timer();
        /// <summary>
        /// f1 to f4 become true once the matching form closes and are checked before each access to
        /// that form; reset carries a reset request from the Tag check to the branch below.
        /// </summary>
        bool f1, f2, f3, f4, reset;
        /// <summary>
        /// Pending step request; it stays true across ticks until ff1 and ff2 are both open with no
        /// refresh pending.
        /// </summary>
        public bool step;
        PCyMemInstrucciones.Form1 ff1;
        bancoderegistros.Form1 ff2;
        MemDatos.Form1 ff3;
        siguientePC.Form1 ff4;

        public MyApplicationContext()
        {
            t1.Interval = 20;
            ff1 = new PCyMemInstrucciones.Form1();
            ff2 = new bancoderegistros.Form1();
            ff3 = new MemDatos.Form1();
            ff4 = new siguientePC.Form1();
            ff1.myappcontext = this;
            ff2.myappcontext = this;
            ff3.myappcontext = this;
            ff4.myappcontext = this;
            ff1.FormClosed += onFormClosed;
            ff2.FormClosed += onFormClosed;
            ff3.FormClosed += onFormClosed;
            ff4.FormClosed += onFormClosed;
            ff2.Show();
            ff3.Show();
            ff1.Show();
            ff4.Show();
            ff1.pictureBoxOFF.Visible = true;
            ff2.pictureBoxOFF.Visible = true;
            ff3.pictureBoxOFF.Visible = true;
            ff4.pictureBoxOFF.Visible = true;
            ff2.groupBoxFC.Visible = true;
            ff2.radioButton5.Checked = true;
            ff2.actualizarCconALU = true;
            ff1.checkBox1.Checked = true;
            ff1.cbDecoder.Checked = true;
            ff2.checkBox1.Checked = ff2.checkBox2.Checked = true;
            ff3.checkBox1.Checked = false;
            ff4.radioButton2.Checked = true;

            // The tick handler is attached and started only after all forms exist and their
            // initial control states are set, since every tick reads and writes these forms.
            this.t1.Tick += timer1_Tick;
            this.t1.Start();
        }

        private void timer1_Tick(object sender, EventArgs e)
        {

            // Tag acts as a one-shot command: 1011 requests a step and 1000 a reset. Setting one
            // flag clears the other, and Tag goes back to 0 so the command is handled once.
            if (this.Tag != null && (int) this.Tag == 1011)
            {
                this.step = true;
                this.reset = false;
                this.Tag = 0;
            }
            if (this.Tag != null && (int) this.Tag == 1000)
            {
                this.step = false;
                this.reset = true;
                this.Tag = 0;
            }

            // A step waits while ff1 or ff2 is closed or still has a refresh pending, leaving step
            // true for a later tick.
            if (this.step && !f1 && !ff1.refrescaotro && !f2 && !ff2.refrescaotro)
            {
                this.step = false;
                // Opcodes 0 to 5 write first (through ff3 for opcode 3, ff2 for the rest) and then
                // click button1. Opcode 7 clicks button2, and opcode 6 clicks button2 when flagZ
                // is checked and button1 otherwise. Opcodes above 7 click nothing.
                if (this.ff1.OPCODE < 6)
                {
                    if (this.ff1.OPCODE == 3)
                    {
                        if (!this.f3)
                            this.ff3.buttonWR.PerformClick();
                    }
                    else
                        this.ff2.buttonWR.PerformClick();
                    this.ff1.button1.PerformClick();
                }
                else if (this.ff1.OPCODE == 7)
                    this.ff1.button2.PerformClick();
                else if (this.ff1.OPCODE == 6 && this.ff1.flagZ.Checked)
                    this.ff1.button2.PerformClick();
                else if (this.ff1.OPCODE == 6 && !this.ff1.flagZ.Checked)
                    this.ff1.button1.PerformClick();
            }
            else if (this.reset)
            {
                // The request is cleared even when ff1 is closed or refreshing, so a blocked reset
                // is dropped rather than retried.
                this.reset = false;
                if (!this.f1 && !this.ff1.refrescaotro)
                {
                    this.ff1.button3.PerformClick();
                }
            }
            else
            {
                if (!this.f1)
                {
                    if (this.ff1.refrescaotro)
                    {
                        if (!this.f4)
                        {
                            // tocarefrescar stays false while the fields are filled and turns true
                            // just before calcula. PCVal 256 shows as "0x00000100"; INM is parsed
                            // as a binary string, so "101" gives 5 and "0x0005".
                            this.ff4.tocarefrescar = false;
                            ff4.textBox1.Text = "0x" + Convert.ToString(this.ff1.PCVal, 16).PadLeft(8, '0');
                        ff4.textBox2.Text = "0x" + Convert.ToString(Convert.ToInt32(ff1.INM, 2), 16).PadLeft(4, '0');
                        // The selector index follows the same rule as the step: 3 for opcode 7, 2
                        // for opcode 6 with flagZ checked, 1 for opcode 6 without it, and 0 for
                        // all others.
                        if (ff1.OPCODE == 7)
                        {
                            this.ff4.comboBox1.SelectedIndex = 3;
                        } else
                        if (this.ff1.OPCODE == 6 && this.ff1.flagZ.Checked)
                        {
                            this.ff4.comboBox1.SelectedIndex = 2;
                        } else
                        if (this.ff1.OPCODE == 6 && !this.ff1.flagZ.Checked)
                        {
                            this.ff4.comboBox1.SelectedIndex = 1;
                        } else
                        {
                            this.ff4.comboBox1.SelectedIndex = 0;
                        }
                        // Same immediate as textBox2 but padded to 7 hex digits, so "101" gives
                        // "0x0000005".
                        ff4.textBox3.Text = "0x" + Convert.ToString(Convert.ToInt32(ff1.INM, 2), 16).PadLeft(7, '0');
                        this.ff4.tocarefrescar = true;
                        this.ff4.calcula();
                    }
                        if (!this.f2)
                        {
                            this.ff2.tocarefrescar = false;
                            this.ff2.groupBoxFC.Visible = true;
                            this.ff2.numericUpDownA.Value = ff1.RF1;
                            this.ff2.numericUpDownB.Value = ff1.RF2;
                            this.ff2.numericUpDownC.Value = ff1.RD;
                            this.ff2.numericUpDownM.Value = ff1.MUX;
                            this.ff2.numericUpDownEX.Value = ff1.EX;
                            // Opcodes 3, 6 and 7 show salmon with WR=0; all others show light
                            // green with WR=1, matching the label set below.
                            this.ff2.buttonWR.BackColor = (this.ff1.OPCODE == 3 || this.ff1.OPCODE == 6 || this.ff1.OPCODE == 7) ? Color.Salmon : Color.LightGreen;
                            if (this.ff1.OPCODE == 2)
                            {
                                ff2.radioButton6.Checked = true;
                            } else
                            {
                                ff2.radioButton5.Checked = true;
                            }
                            // radioButton1 is the default and is overridden for opcodes 0, 4 and
                            // 6.
                            this.ff2.radioButton1.Checked = true;
                            if (this.ff1.OPCODE == 0)
                                this.ff2.radioButton4.Checked = true;
                            if (this.ff1.OPCODE == 4)
                                this.ff2.radioButton3.Checked = true;
                            if (this.ff1.OPCODE == 6)
                                this.ff2.radioButton2.Checked = true;
                            ff2.labelcontrol1.Text = (this.ff1.OPCODE == 3 || this.ff1.OPCODE == 6 || this.ff1.OPCODE == 7) ? "WR=0" : "WR=1";
                            this.ff2.desplazamiento.Text = "0x" + Convert.ToString(Convert.ToInt32(ff1.INM, 2), 16).PadLeft(4, '0').ToUpper();
                            this.ff2.comboBox1.SelectedIndex = ff1.FUNCIDX;
                            this.ff2.tocarefrescar = true;
                            this.ff2.refreshAB();
                        }
                    }
                    // Cleared even when ff4 or ff2 is closed, so this refresh is not repeated on
                    // later ticks.
                    ff1.refrescaotro = false;
                }

                if (!f2)
                {
                    if (ff2.refrescaotro && !f3)
                    {
                            ff3.tocarefrescar = false;

                            // ignorar is raised only around the textBoxC assignment.
                            ff3.ignorar = true;
                            ff3.textBoxC.Text = ff2.Bsh;
                            ff3.ignorar = false;
                            ff3.binaryA.Text = "0x" + Convert.ToString(ff2.ALUsh, 16).PadLeft(8, '0').ToUpper();
                        // Splits ALUsh at 128: desviacion keeps the multiple of 128 and
                        // numericUpDownA below gets the remainder, so 300 gives 256 and 44.
                        ff3.desviacion = ff2.ALUsh - (ff2.ALUsh % 128);
                        // Only opcode 3 shows light green with WM=1; RM=1 appears only for opcode
                        // 2.
                        ff3.buttonWR.BackColor = this.ff1.OPCODE != 3 ? Color.Salmon : Color.LightGreen;
                            ff3.labelcontrolWM.Text = this.ff1.OPCODE != 3 ? "WM=0" : "WM=1";
                            ff3.labelcontrolRM.Text = this.ff1.OPCODE != 2 ? "RM=X" : "RM=1";
                            ff3.tocarefrescar = true;
                            // Unlike the fields above, this value is assigned after tocarefrescar
                            // is true again.
                            ff3.numericUpDownA.Value = (uint)ff2.ALUsh % 128;
                            // radioButton6 is checked by the ff1 refresh for opcode 2; while it is
                            // checked, ff3.salidaMem is copied into ff2.textBoxC.
                            if (ff2.radioButton6.Checked)
                            {
                                ff2.textBoxC.Text = ff3.salidaMem;
                            }
                        }
                    // flagZ is set to whether ALUsh is zero, written only when it differs and with
                    // ff1.tocarefrescar cleared first. This check runs whenever ff2 is open, even
                    // if ff3 is closed or ff2 has nothing pending.
                    if (!f1 && (ff1.flagZ.Checked != (ff2.ALUsh == 0)))
                        {
                            ff1.tocarefrescar = false;
                        ff1.flagZ.Checked = ff2.ALUsh == 0;
                        }
                    
                    // Cleared even if ff3 is closed, so ff2's values are passed on once per
                    // refresh.
                    ff2.refrescaotro = false;
                }
            }
        }
    }
}
