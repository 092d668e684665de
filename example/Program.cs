/*
 * Runs a console client against the Embar service. It points a KNmEmbar at the server and service
 * name given as the first two arguments, or at localhost:8731 and KNmEmbar. It then logs in,
 * stores two records for one provider, reads them back and prints the server date.
 */
using System;
using KNmEmbarBD;

// Hace la parte del cliente COM: el canal, el ingreso, datos del proveedor y la fecha del servidor.
class Program
{
    static void Main(string[] args)
    {
        KNmEmbar oEmbar = new KNmEmbar();
        oEmbar.Set_Appserver(args.Length > 0 ? args[0] : "localhost:8731", args.Length > 1 ? args[1] : "KNmEmbar");

        object DataOut;
        string TxtError;
        Console.WriteLine("ProgramLogin: " + oEmbar.ProgramLogin(new object[] { "usuario", "clave" }, out DataOut, out TxtError) + " " + TxtError);

        int ErrorCount, RecsOut;
        object OwnerData = null, Params = DBNull.Value;
        // The delta is one string that holds two records separated by a newline.
        oEmbar.AS_ApplyUpdates("Empleados", "1;Ana\n2;Luis", -1, out ErrorCount, ref OwnerData);
        Console.WriteLine("AS_ApplyUpdates: " + ErrorCount + " errores");
        Console.WriteLine("AS_GetRecords:\n" + oEmbar.AS_GetRecords("Empleados", -1, out RecsOut, 0, "", ref Params, ref OwnerData));
        Console.WriteLine("BuscarFechaServidor: " + oEmbar.BuscarFechaServidor());

        // The tests expect any call made after Dispose to throw a COMException.
        oEmbar.Dispose();
    }
}
