/*
 * Connects ComAppServer to the host and port given as the first two arguments and logs in with the
 * third argument, or with an empty name when there is none. It then calls each AS_* provider
 * member and each other member once, printing what comes back. The owner and parametros variables
 * are passed by ref to several calls in turn, so a value one call writes back is what the next
 * call receives. A COMException from any call is printed, and the finally block disposes the
 * client on every path, including the early return after a failed login.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using AppServerBridge;

namespace Example
{
    /// <summary>
    /// Plays the desktop client: Example.exe host puerto usuario.
    /// </summary>
    class Example
    {
        /// <summary>
        /// Arrays are written in braces and recursively, so { "a", { "b" } } prints as {a,{b}}; any
        /// other value goes through Convert.ToString, which turns null into an empty string.
        /// </summary>
        static string Texto(object valor)
        {
            return valor is object[] ? "{" + string.Join(",", ((object[])valor).Select(Texto)) + "}" : Convert.ToString(valor);
        }

        static void Main(string[] args)
        {
            // COM would create the class from its ProgId KNmRbcsrBD.KNmRbcsr.
            var servidor = new ComAppServer();
            try
            {
                servidor.Set_Appserver(args[0], args[1]);
                // parametros starts as DBNull.Value, which the tests show reaches the server as an
                // empty string rather than as a missing value.
                object salida, owner = "owner", parametros = DBNull.Value;
                string error;
                int errores, registros;
                // Only a result of 1 stops the run. The tests show that ProgramLogin gives 0 with
                // an error message when no server answers, so in that case the run goes on, and
                // the catch below prints the failure of the next call.
                int resultado = servidor.ProgramLogin(new object[] { args.Length > 2 ? args[2] : "" }, out salida, out error);
                Console.WriteLine("ProgramLogin: " + resultado + " " + Texto(salida) + " " + error);
                if (resultado == 1)
                    return;
                // This prints whether the result is DBNull rather than the result itself; the
                // tests show that the null the server returns arrives here as DBNull.Value.
                Console.WriteLine("AS_ApplyUpdates: " + (servidor.AS_ApplyUpdates("clientes", "paquete", 0, out errores, ref owner) is DBNull) + " errores " + errores);
                Console.WriteLine("AS_GetRecords: " + servidor.AS_GetRecords("clientes", -1, out registros, 0, null, ref parametros, ref owner) + " registros " + registros);
                Console.WriteLine("AS_GetProviderNames: " + servidor.AS_GetProviderNames());
                Console.WriteLine("AS_GetParams: " + servidor.AS_GetParams("clientes", ref owner));
                Console.WriteLine("AS_RowRequest: " + servidor.AS_RowRequest("clientes", "fila 7", 1, ref owner));
                Console.WriteLine("AS_DataRequest: " + servidor.AS_DataRequest("clientes", new object[] { "a", "b" }));
                servidor.AS_Execute("clientes", "DELETE FROM clientes WHERE id = :id", ref parametros, ref owner);
                // AS_Execute writes back into owner by ref, so this prints what the server put
                // there, not the "owner" it was set to.
                Console.WriteLine("AS_Execute: " + owner);
                resultado = servidor.Generic(new object[] { "x", "y", "z" }, out salida);
                Console.WriteLine("Generic: " + resultado + " " + Texto(salida));
                Console.WriteLine("BuscarFechaServidor: " + servidor.BuscarFechaServidor());
                servidor.ActualizarSalidas("PROG01");
                Console.WriteLine("ActualizarSalidas: PROG01");
                servidor.BuscarPathProgramaArreglo(new object[] { "nomina", "personal" }, "?p=1", "A", args[2], out salida);
                Console.WriteLine("BuscarPathProgramaArreglo: " + Texto(salida));
                Console.WriteLine("GenerarRMT: " + servidor.GenerarRMT(new object[] { "r1", "r2" }));
                servidor.AsignaEmpresa(new object[] { "EMP01" });
                Console.WriteLine("AsignaEmpresa: EMP01");
                resultado = servidor.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error);
                Console.WriteLine("EjecutarSQL: " + resultado + " " + Texto(salida) + " " + error);
            }
            catch (COMException e)
            {
                // ComAppServer reports service faults and channel failures as COMException, with
                // the fault's reason as the message.
                Console.WriteLine("COMException: " + e.Message);
            }
            finally
            {
                // This also runs after the return for a failed login, so the channel is closed on
                // that path too.
                servidor.Dispose();
            }
        }
    }
}
