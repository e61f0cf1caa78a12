// Plays the desktop client's part: Example.exe HOST PORT USER
using System;
using ServiceGateway;

namespace Example
{
    static class Program
    {
        static void Main(string[] args)
        {
            using (ComServiceProxy proxy = new ComServiceProxy())
            {
                // Set_Appserver has to come before ProgramLogin, and ProgramLogin has to come
                // before the other calls, because the server refuses calls from a session that
                // hasn't logged in.
                proxy.Set_Appserver(args[0], args[1]);
                object data;
                string error;
                Console.WriteLine("ProgramLogin: " + proxy.ProgramLogin(new object[] { args[2] }, out data, out error) + " " + error);

                int errors, count;
                // With DBNull.Value in param no filter is applied, so the read returns every
                // record of the provider, here at least the two added below. owner is passed by
                // ref on each call and is never inspected.
                object owner = null, param = DBNull.Value;
                proxy.AS_ApplyUpdates("Clientes", "Ana Perez", 0, out errors, ref owner);
                proxy.AS_ApplyUpdates("Clientes", "Luis Gomez", 0, out errors, ref owner);
                object records = proxy.AS_GetRecords("Clientes", -1, out count, 0, "", ref param, ref owner);
                Console.WriteLine("AS_GetRecords: " + count + " records\n" + records);

                Console.WriteLine("BuscarFechaServidor: " + proxy.BuscarFechaServidor());
                Console.WriteLine("EjecutarSQL: " + proxy.EjecutarSQL(new object[] { "SELECT * FROM Clientes" }, out data, out error) + " " + error);
            }
        }
    }
}
