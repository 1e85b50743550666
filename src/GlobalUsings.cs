// The frame classes live in these namespaces; every part of the program uses them.
global using UCIIP.Devices;
global using UCIIP.Filters.V2.Proprietary.EnterCaptureAreaRo;
global using UCIIP.Filters.V2.Proprietary.EnterPersonalisationAreaRo;
global using UCIIP.Filters.V2.Proprietary.EnterPersonalisationAreaWo;
global using UCIIP.Filters.V2.Proprietary.EnterPersonalisationAreaWoRle;
global using UCIIP.Filters.V2.Proprietary.EnterPersonalisationAreaWoRleBurst;
global using UCIIP.Filters.V2.Proprietary.EnterProgramAreaRo;
global using UCIIP.Filters.V2.Proprietary.EnterProgramAreaRoLz;
global using UCIIP.Filters.V2.Proprietary.EnterProgramAreaWo;
global using UCIIP.Filters.V2.Proprietary.EnterProgramAreaWoBurst;
global using UCIIP.Filters.V2.Proprietary.EnterProgramAreaWoLz;
global using UCIIP.Filters.V2.Proprietary.EnterProgramAreaWoLzBurst;
global using UCIIP.Filters.V2.Spectrum.CSpectrumAcquisitionRun;
global using UCIIP.Filters.V2.Symbolic.ChannelChangeII;
global using UCIIP.Filters.V3.Soldelin;
