using System;
using KBiPolizBD;

namespace Example
{
    // Plays the desktop client: arguments are host, port, user and password.
    static class Program
    {
        static void Main(string[] args)
        {
            // A client creates the class by ProgId "KBiPolizBD.KBiPoliz"; Mono has no COM activation.
            KBiPoliz kb = new KBiPoliz();
            kb.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            int code = kb.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + code + " " + Show(dataOut) + " " + error);
            if (code == 0)
            {
                Console.WriteLine("BuscarFechaServidor: " + kb.BuscarFechaServidor());
                object genericOut;
                int count = kb.Generic(new object[] { "consulta" }, out genericOut);
                Console.WriteLine("Generic: " + count + " " + Show(genericOut));
            }
            kb.Dispose();
        }

        // A failed connection hands back 0 instead of an array.
        static string Show(object data)
        {
            return data is object[] ? "[" + string.Join(", ", (object[])data) + "]" : Convert.ToString(data);
        }
    }
}
