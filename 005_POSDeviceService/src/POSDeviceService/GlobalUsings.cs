global using System.Buffers;
global using POSBarCodeSymbology = Microsoft.PointOfService.BarCodeSymbology;
