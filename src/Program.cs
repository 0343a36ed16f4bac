using System;
using System.Windows.Forms;

namespace QuavoVex
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            try
            {
                Application.Run(FormEnvioNF.Default);
            }
            catch (ObjectDisposedException)
            {
                // O Load encerra o programa descartando o formulário (parâmetros inválidos, versão desatualizada).
            }
        }
    }
}
