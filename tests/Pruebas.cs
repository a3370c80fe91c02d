/*
 * xUnit tests drive the four simulator windows through one MyApplicationContext. They reach its
 * private window fields, its timer handler and form internals by reflection. Orden stands in for
 * the Paso and Reset buttons and runs the timer by hand until the windows settle, so no message
 * loop has to run. Each test then sets controls directly and checks the public fields and labels
 * the forms compute.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using vacia;
using Xunit;

public class Pruebas
{
    MyApplicationContext contexto = new MyApplicationContext();

    /// <summary>
    /// Reads a private instance field, whose name must match exactly.
    /// </summary>
    static object Privado(object objeto, string nombre) => objeto.GetType().GetField(nombre, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(objeto);

    /// <summary>
    /// Each access reads the field again, so a test always sees the context's current window.
    /// </summary>
    PCyMemInstrucciones.Form1 f1 => (PCyMemInstrucciones.Form1)Privado(contexto, "ff1");
    bancoderegistros.Form1 f2 => (bancoderegistros.Form1)Privado(contexto, "ff2");
    MemDatos.Form1 f3 => (MemDatos.Form1)Privado(contexto, "ff3");
    siguientePC.Form1 f4 => (siguientePC.Form1)Privado(contexto, "ff4");

    // Sets Tag as Paso (1011) and Reset (1000) do, then ticks until all is copied.
    void Orden(int tag)
    {
        contexto.Tag = tag;
        // Calls the private handler directly instead of waiting for a timer. The loop repeats
        // while the step flag or either refrescaotro flag is set.
        do
            typeof(MyApplicationContext).GetMethod("timer1_Tick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(contexto, new object[] { null, EventArgs.Empty });
        while (contexto.step || f1.refrescaotro || f2.refrescaotro);
    }

    static void Escribe(TextBox textBoxC, Button buttonWR, string valor)
    {
        textBoxC.Text = valor;
        buttonWR.PerformClick();
    }

    [Fact]
    public void CerrarLasCuatroVentanasTermina()
    {
        // The context should end only when the fourth window closes, not after the first three.
        bool terminado = false;
        contexto.ThreadExit += (s, e) => terminado = true;
        Assert.True(f1.Visible && f2.Visible && f3.Visible && f4.Visible);
        f2.Close();
        f4.Close();
        f1.Close();
        Assert.False(terminado);
        f3.Close();
        Assert.True(terminado);
    }

    [Fact]
    public void PasoEjecutaElProgramaYResetVuelveACero()
    {
        ((TextBox)Privado(f1, "programa")).Text = "20080005 20100007 0110C000 60180004 40200004 C4180001 20280001 E0000007".Replace(" ", Environment.NewLine);
        // Seven steps run the eight-word program, one word per line. After the fifth step, the
        // next-PC window should be on "beq tomado".
        for (int i = 0; i < 7; i++)
        {
            Orden(1011);
            if (i == 4)
                Assert.Equal(2, f4.comboBox1.SelectedIndex);
        }
        // Expected R0..R5. Next, word 4 of data memory should hold 12.
        Assert.Equal(new[] { 0, 5, 7, 12, 12, 0 }, ((int[])Privado(f2, "registros")).Take(6));
        f3.numericUpDownA.Value = 4;
        Assert.Equal("0x0000000C", f3.salidaMem);
        Assert.Equal(7, f1.PCVal);
        // After Reset, the PC is 0 and the first word decodes to OPCODE 1.
        Orden(1000);
        Assert.Equal(0, f1.PCVal);
        Assert.Equal(1, f1.OPCODE);
        // PC+1 from 2 gives 3. With the memory window closed, one more step should still reach 4.
        f1.PCVal = 2;
        f1.button1.PerformClick();
        f3.Close();
        Orden(1011);
        Assert.Equal(4, f1.PCVal);
    }

    [Fact]
    public void AluSegunALUOpEInmediato()
    {
        f2.numericUpDownC.Value = 1;
        Escribe(f2.textBoxC, f2.buttonWR, "0x9");
        f2.numericUpDownC.Value = f2.numericUpDownB.Value = 2;
        Escribe(f2.textBoxC, f2.buttonWR, "3");
        // "0x" alone is not hex, so R2 keeps 3.
        Escribe(f2.textBoxC, f2.buttonWR, "0x");
        Assert.Equal("0x00000003", f2.Bsh);
        // With A = R1 (9) and B = R2 (3), sub gives 6, and gives 1, or gives 11.
        f2.numericUpDownA.Value = 1;
        f2.radioButton2.Checked = true;
        Assert.Equal(6, f2.ALUsh);
        f2.radioButton4.Checked = true;
        f2.comboBox1.SelectedIndex = 2;
        Assert.Equal(1, f2.ALUsh);
        f2.comboBox1.SelectedIndex = 3;
        Assert.Equal(11, f2.ALUsh);
        f2.radioButton1.Checked = true;
        f2.numericUpDownA.Value = 0;
        f2.numericUpDownM.Value = 1;
        // With A = R0 = 0, immediate FFFF gives -1 with sign extension and 65535 with zero
        // extension.
        f2.desplazamiento.Text = "FFFF";
        f2.numericUpDownEX.Value = 1;
        Assert.Equal(-1, f2.ALUsh);
        f2.numericUpDownEX.Value = 0;
        Assert.Equal(65535, f2.ALUsh);
        // The test expects an unreadable immediate to put "?" in textBoxC.
        f2.desplazamiento.Text = "0x";
        Assert.Equal("?", f2.textBoxC.Text);
    }

    [Fact]
    public void MemoriaPorDireccion()
    {
        f3.numericUpDownA.Value = 5;
        Escribe(f3.textBoxC, f3.buttonWR, "0x11");
        // Base 128 sends the next write to address 133, apart from address 5.
        f3.desviacion = 128;
        Escribe(f3.textBoxC, f3.buttonWR, "22");
        // "x" is rejected, so the word keeps 0x22.
        Escribe(f3.textBoxC, f3.buttonWR, "x");
        Assert.Equal("0x00000022", f3.salidaMem);
        f3.desviacion = 0;
        Assert.Equal("0x00000011", f3.salidaMem);
        // Back at base 0, the selected row shows 0x11 in decimal.
        Assert.Equal("0x00000005: 17", ((ListBox)Privado(f3, "lista")).SelectedItem);
    }

    [Fact]
    public void SiguientePCSegunElCaso()
    {
        Label resultado = (Label)Privado(f4, "resultado");
        // The expected results are 0x10+1-2 in words, then 0x10+4-8 in bytes, 7*4 for the jump,
        // and "?" once PC is empty.
        f4.textBox1.Text = "0x10";
        f4.textBox2.Text = "FFFE";
        f4.comboBox1.SelectedIndex = 2;
        Assert.Equal("0x0000000F", resultado.Text);
        f4.radioButton1.Checked = true;
        Assert.Equal("0x0000000C", resultado.Text);
        f4.textBox3.Text = "7";
        f4.comboBox1.SelectedIndex = 3;
        Assert.Equal("0x0000001C", resultado.Text);
        f4.comboBox1.SelectedIndex = 0;
        f4.textBox1.Text = "";
        Assert.Equal("?", resultado.Text);
    }
}
