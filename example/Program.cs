using System;
using CommonMarsTransportOperate;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.PollingScannerRegister;
using Nova.LCT.Message.Client;

// A card server with two scanners on COM3: write a register of scanner 1, read it back, then poll it.
var server = new CardServerStandIn("COM3", 2);
var scanner = new ScanBoardPosition { ScanBdIndex = 1 };
byte[] data = { 0x12, 0x34, 0x56 };
// The register address 0x20010 is shared by the write, the read-back and nothing else, so the read
// returns what was just written.
Console.WriteLine("Write: " + Global.CommonSendCommand(server, "COM3", DeviceTypes.ScanBoard, scanner, 0x20010, "example", data));
// Reads back exactly as many bytes as were written, three here.
data = Global.CommonReceiveCommand(server, "COM3", DeviceTypes.ScanBoard, scanner, 0x20010, "example", data.Length);
Console.WriteLine("Read back: " + BitConverter.ToString(data));
Console.WriteLine("Free? " + Global.CheckScannerIsFree(server, "COM3", 0, 0, 1, 1000, 20, 5).ReplyPackageResult);
// A nonzero byte in the busy register marks scanner 1 as busy, so the second check is expected to
// differ from the first.
Global.CommonSendCommand(server, "COM3", DeviceTypes.ScanBoard, scanner, PollingScannerRegisterAccessor.BusyRegisterAddr, "example", new byte[] { 1 });
Console.WriteLine("Free after busy set? " + Global.CheckScannerIsFree(server, "COM3", 0, 0, 1, 1000, 20, 5).ReplyPackageResult);
