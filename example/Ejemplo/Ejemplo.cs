// Does the Delphi MIDAS client's part: Ejemplo <servidor> <puerto> <usuario> [sql ...]
using System;
using KNmGrturBD;

namespace Ejemplo
{
    class Programa
    {
        static void Main(string[] args)
        {
            KNmGrtur xServidor = new KNmGrtur();
            // The server and port come from args[0] and args[1] and the user from args[2]; with
            // fewer than three arguments, indexing args throws IndexOutOfRangeException before any
            // login.
            xServidor.Set_Appserver(args[0], args[1]);
            object xDatos;
            string xError;
            // The login array holds the user and an empty second element; a result of 1 means the
            // login failed, and the program stops after printing xError.
            int xRetorno = xServidor.ProgramLogin(new object[] { args[2], "" }, out xDatos, out xError);
            Console.WriteLine("ProgramLogin: " + xRetorno + " " + xError);
            if (xRetorno == 1)
            {
                return;
            }
            // Each argument from index 3 on is sent as one SQL text; a result of 1 puts the
            // message in xError, otherwise xDatos holds one tab-joined string per row.
            for (int i = 3; i < args.Length; i++)
            {
                if (xServidor.EjecutarSQL(new object[] { args[i] }, out xDatos, out xError) == 1)
                {
                    Console.WriteLine(args[i] + ": " + xError);
                }
                else
                {
                    Console.WriteLine(args[i] + ":\n" + string.Join("\n", (object[])xDatos));
                }
            }
            string xProveedores = (string)xServidor.AS_GetProviderNames();
            Console.WriteLine("AS_GetProviderNames:\n" + xProveedores);
            // The names arrive as one newline-separated string; splitting an empty string still
            // gives one empty name, so the loop runs at least once.
            foreach (string xProveedor in xProveedores.Split('\n'))
            {
                int xCantidad;
                object xParams = DBNull.Value;
                object xOwnerData = null;
                // Count -1 with empty CommandText and DBNull params reads every row of the
                // provider, as the tests rely on.
                object xFilas = xServidor.AS_GetRecords(xProveedor, -1, out xCantidad, 0, "", ref xParams, ref xOwnerData);
                Console.WriteLine("AS_GetRecords " + xProveedor + " (" + xCantidad + "):\n" + xFilas);
            }
            Console.WriteLine("BuscarFechaServidor: " + xServidor.BuscarFechaServidor());
            // After Dispose any further call on xServidor throws COMException, as the tests check.
            xServidor.Dispose();
        }
    }
}
