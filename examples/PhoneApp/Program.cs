using System;
using PhoneApp;

// Starts the phone app on the device console (see Host) and reads one command a line from standard input.
await using var host = await Host.StartAsync();
host.Device.Run(Console.In, Console.Out);
