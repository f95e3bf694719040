using System;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServerBridge;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Drives ComAppServer as the desktop client does, against the stand-in hosted on a loopback
    /// port.
    /// </summary>
    public class ComAppServerTests : IDisposable
    {
        const int Puerto = 8531;
        /// <summary>
        /// Opening the host in a field initializer means it is listening before any test body runs.
        /// </summary>
        ServiceHost host = AppServer.AppServer.Abrir(Puerto);
        ComAppServer servidor = new ComAppServer();
        object salida;
        string error;

        public void Dispose()
        {
            servidor.Dispose();
            // Abort ends the host without waiting for sessions to close. Some tests have already
            // closed or replaced the host by this point.
            host.Abort();
        }

        void Conectar()
        {
            servidor.Set_Appserver("localhost", Puerto.ToString());
            // A result of 0 is a successful login. It also leaves salida holding { "ana" }, which
            // the first test checks.
            Assert.Equal(0, servidor.ProgramLogin(new object[] { "ana" }, out salida, out error));
        }

        /// <summary>
        /// Runs the action and returns what the stand-in wrote to its console meanwhile.
        /// </summary>
        static string Consola(Action accion)
        {
            var anterior = Console.Out;
            var texto = new StringWriter();
            Console.SetOut(texto);
            try
            {
                accion();
            }
            finally
            {
                Console.SetOut(anterior);
            }
            return texto.ToString();
        }

        [Fact]
        public void ProgramLogin_devuelve_los_datos_o_el_motivo()
        {
            Conectar();
            Assert.Equal(new object[] { "ana" }, salida);
            Assert.Equal(1, servidor.ProgramLogin(new object[] { "" }, out salida, out error));
            Assert.Equal("Usuario vacio", error);
        }

        [Fact]
        public void AS_GetRecords_devuelve_lo_que_guardo_AS_ApplyUpdates()
        {
            Conectar();
            object owner = null, parametros = DBNull.Value;
            int errores, registros;
            Assert.Equal(DBNull.Value, servidor.AS_ApplyUpdates("registros", new byte[] { 1, 2, 3 }, 0, out errores, ref owner));
            Assert.Equal(new byte[] { 1, 2, 3 }, servidor.AS_GetRecords("registros", -1, out registros, 0, "", ref parametros, ref owner));
            Assert.Equal(1, registros);
        }

        [Fact]
        public void Peticiones_al_proveedor_llevan_los_valores_del_llamador()
        {
            Conectar();
            object owner = "datos", parametros = "id=1";
            int errores;
            servidor.AS_ApplyUpdates("nombres", "paquete", 0, out errores, ref owner);
            // The provider list comes from the shared static dictionary, so it can also hold names
            // stored by other tests; only membership is checked.
            Assert.Contains("nombres", ((string)servidor.AS_GetProviderNames()).Split(','));
            Assert.Equal("datos", servidor.AS_GetParams("nombres", ref owner));
            Assert.Equal("fila", servidor.AS_RowRequest("nombres", "fila", 1, ref owner));
            Assert.Equal("a,b", servidor.AS_DataRequest("nombres", new object[] { "a", "b" }));
            servidor.AS_Execute("nombres", "UPDATE t SET a = 1", ref parametros, ref owner);
            // AS_Execute sets OwnerData to the command text, which shows that ref values travel
            // back to the caller.
            Assert.Equal("UPDATE t SET a = 1", owner);
        }

        [Fact]
        public void Miembros_de_IComAppServer_devuelven_lo_que_calculo_el_servidor()
        {
            Conectar();
            Assert.Equal(2, servidor.Generic(new object[] { "x", "y" }, out salida));
            Assert.Equal(new object[] { "x", "y" }, salida);
            Assert.InRange(servidor.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            // ActualizarSalidas returns nothing, so its effect is checked through the log line:
            // operation, then user, then the quoted arguments.
            Assert.Contains("ActualizarSalidas ana 'PROG01'", Consola(() => servidor.ActualizarSalidas("PROG01")));
            servidor.BuscarPathProgramaArreglo(new object[] { "nomina" }, "?p=1", "A", "ana", out salida);
            Assert.Equal(new object[] { "nomina?p=1" }, salida);
            Assert.Equal(2, servidor.GenerarRMT(new object[] { "r1", "r2" }));
            servidor.AsignaEmpresa(new object[] { "EMP01" });
            Assert.Equal(0, servidor.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
            // EjecutarSQL echoes the statement, the user from ProgramLogin and the company from
            // AsignaEmpresa. This shows that state set by earlier calls stays in the same session.
            Assert.Equal(new object[] { "SELECT 1", "ana", "EMP01" }, salida);
        }

        [Fact]
        public void Dispose_cierra_el_canal()
        {
            Conectar();
            servidor.Dispose();
            Assert.Throws<COMException>(() => servidor.BuscarFechaServidor());
        }

        [Fact]
        public void Los_valores_vacios_se_envian_como_el_contrato_los_pide()
        {
            Conectar();
            object owner = null, vacio = DBNull.Value, uno = 5;
            int registros;
            string consola = Consola(() =>
            {
                servidor.AS_GetRecords("vacios", -1, out registros, 0, null, ref vacio, ref owner);
                servidor.AS_GetRecords("vacios", -1, out registros, 0, "SELECT", ref uno, ref owner);
            });
            // A null CommandText reaches the server as '', and a DBNull Params arrives as a
            // one-element array {''}. The second line shows that a plain value such as 5 is also
            // wrapped, as {'5'}.
            Assert.Contains("AS_GetRecords ana 'vacios' '-1' '' {''}", consola);
            Assert.Contains("AS_GetRecords ana 'vacios' '-1' 'SELECT' {'5'}", consola);
            // After the calls, both ref Params variables hold an empty string, whatever they held
            // before.
            Assert.Equal("", vacio);
            Assert.Equal("", uno);
            Assert.Equal("", servidor.AS_DataRequest("vacios", DBNull.Value));
            // DBNull sent as pDataIN arrives as { "" }, so Generic counts 1 element and echoes it.
            Assert.Equal(1, servidor.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, salida);
        }

        /// <summary>
        /// Closes the stand-in and opens it again, so the session and its login are lost. Under
        /// Mono the first call after that fails with a TimeoutException.
        /// </summary>
        void PerderSesion()
        {
            // The new host creates new per-session instances, so the client's existing session,
            // and its login, are gone.
            host.Close();
            host = AppServer.AppServer.Abrir(Puerto);
        }

        [Fact]
        public void Una_sesion_perdida_se_recupera_en_las_llamadas_que_reintentan()
        {
            Conectar();
            PerderSesion();
            object owner = null, parametros = DBNull.Value;
            int registros;
            servidor.AS_GetRecords("perdida", -1, out registros, 0, "", ref parametros, ref owner);
            Assert.Equal(0, registros);
        }

        [Fact]
        public void Una_sesion_perdida_llega_con_el_mensaje_de_inactividad_donde_no_se_reintenta()
        {
            object owner = null;
            int errores;
            // AS_ApplyUpdates and EjecutarSQL write, so a timeout must not send them twice.
            foreach (Action llamada in new Action[] {
                () => servidor.Generic(new object[] { "x" }, out salida),
                () => servidor.AS_ApplyUpdates("perdida", "paquete", 0, out errores, ref owner),
                () => servidor.EjecutarSQL(new object[] { "UPDATE t SET a = 1" }, out salida, out error) })
            {
                // Each call gets a fresh login and a fresh loss of session, so no call sees a
                // state left by the one before it.
                Conectar();
                PerderSesion();
                var fallo = Assert.Throws<COMException>(llamada);
                Assert.Contains("El tiempo de inactividad ha sido superado", fallo.Message);
            }
        }

        [Fact]
        public void ProgramLogin_sin_servidor_devuelve_0_con_el_mensaje()
        {
            Conectar();
            host.Close();
            // With no server listening, ProgramLogin still returns 0 instead of throwing, and the
            // failure appears only in the error text.
            Assert.Equal(0, servidor.ProgramLogin(new object[] { "ana" }, out salida, out error));
            Assert.False(string.IsNullOrEmpty(error));
        }

        [Fact]
        public void Un_fallo_del_servicio_llega_como_COMException_con_su_mensaje()
        {
            servidor.Set_Appserver("localhost", Puerto.ToString());
            var fallo = Assert.Throws<COMException>(() => servidor.AS_GetProviderNames());
            Assert.Equal("Sesion sin ProgramLogin: AS_GetProviderNames", fallo.Message);
        }
    }
}
