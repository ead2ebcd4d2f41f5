namespace Ixmebex.Security
{
    /// <summary>
    /// The licence data: product, key and the features and beacon types it enables. Its default
    /// value (no licence) is product DENOVO_UNKNOWN with every feature off.
    /// </summary>
    public struct DeNovo
    {
        /// <summary>The licensed product variant.</summary>
        public eDeNovoProductType DeNovoType;
        /// <summary>What the data describes.</summary>
        public eProductMapType eType;
        /// <summary>The kind of key.</summary>
        public eKeyType DeNovoKeyType;
        /// <summary>How the licence expires.</summary>
        public eExpiryType ExpiryType;
        /// <summary>Licence version, expiry and status values.</summary>
        public uint Version, ExpiryCountDown, ExpiryInfo, Status;
        /// <summary>Limits: maximum range in m, targets, transceivers and vehicles.</summary>
        public uint MaxRange, MaxTargets, MaxTcvrNum, MaxVehicleNum;
        /// <summary>Beacon types the licence enables.</summary>
        public bool AODCBeacon, AvTrak2Beacon, AvTrak6Beacon, Avtrack6NanoBeacon, BPTBeacon, C5Beacon, C6Beacon, C6MegaBeacon,
            DMBeacon, DPT6Beacon, DPT6iBeacon, DPTBeacon, DPTiBeacon, GC5Beacon, GC6Beacon, HPRBcn, LRTBeacon, Nano6Beacon,
            NanoBeacon, OBCBeacon, PGT6Beacon, PGTBeacon, PVTBeacon, Release6Beacon, RovNav5Beacon, RovNav6Beacon, SST6Beacon,
            SSTBeacon, WMTBeacon, WRTBeacon, WSM6Beacon, WSM6PlusBeacon, WSMBeacon, SixGOemModem;
        /// <summary>Features and frequency bands the licence enables.</summary>
        public bool AverageFixTool, CIS, ChartBackdrops, DP, DPFixedFlag, DPINS, DeploymentMachine, DualRedundant, Engineering,
            ExtendedRangePack, FrequencyBandHF, FrequencyBandLMF, FrequencyBandMF, Geodesy, LBL, LUSBL, LockJobInTracking, MRAMS,
            MultiUser, OBC, OfficeVariant, PCSerialPorts, PanPort, RawData, RemoteControl, RemoteMonitoring, Replay, Reprocess,
            RiserProfiling, RoboticsPack, ShowReferenceFrames, SingleJobOnly, SubseaINS, Survey, TelemetryTracking,
            ThirdPartyAttitude, UDP, USBL, VehicleReferencePoints;
    }
}
