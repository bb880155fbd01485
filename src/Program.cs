/*
 * Configures and runs the collector as a Windows service. Each settings class binds to the
 * configuration section that has its name. One Ventus logger is registered for each PLC address,
 * each enabled sender joins the list of data senders, and the hosted WindowsBackgroundService is
 * started.
 */
using Gartatro.Rm.DataCollector;
using Gartatro.Rm.DataCollector.Interfaces;
using Gartatro.Rm.DataCollector.Models;
using Gartatro.Rm.DataCollector.Services;
using System.Diagnostics;

var builder = Host.CreateApplicationBuilder(args);
// Binds the section whose key equals the type's name, so ModbusSettings reads the ModbusSettings
// section; Get returns null when that section is absent.
T Settings<T>() => builder.Configuration.GetSection(typeof(T).Name).Get<T>();

builder.Services.AddWindowsService(options => options.ServiceName = "Gartatro.Rm.DataCollector");
var modbusSettings = Settings<ModbusSettings>();
foreach (var plcIpAddress in modbusSettings.PlcIpAddresses)
{
    builder.Services.AddSingleton(new VentusDataLogger(plcIpAddress, modbusSettings));
}

// The property pattern fails both for a null section and for Enable false, and in either case the
// sender is never registered.
if (Settings<EmailSettings>() is { Enable: true } emailSettings)
{
    builder.Services.AddSingleton<IDataSender>(new EmailSender(emailSettings));
}

if (Settings<AzureBusSettings>() is { Enable: true } azureBusSettings)
{
    builder.Services.AddSingleton<IDataSender>(new AzureBusSender(azureBusSettings));
}

builder.Services.AddSingleton(new EventLog { Source = "Gartatro.Rm.DataCollector" });
// The IEnumerable<IDataSender> that DataSenderService takes resolves to every sender registered
// above, which may be none.
builder.Services.AddSingleton<IDataSenderService, DataSenderService>();
builder.Services.AddHostedService<WindowsBackgroundService>();
builder.Build().Run();
