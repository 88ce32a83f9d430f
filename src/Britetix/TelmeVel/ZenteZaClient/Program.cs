using System;
using System.Windows.Forms;

namespace Britetix.TelmeVel.ZenteZaClient
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
        }
    }
}
