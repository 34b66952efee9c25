// The phone a person uses here: dotnet run --project stubs/Device -- DEVICE_DIR
using System;
using StandIn;

if (args.Length != 1)
{
    Console.Error.WriteLine("usage: dotnet run --project stubs/Device -- DEVICE_DIR");
    return 2;
}
var device = Device.Start(args[0], Console.Out);
Phone.Out.Write(Screen.Render());
string line;
while ((line = Console.ReadLine()) != null && device.Run(line)) { }
return 0;
