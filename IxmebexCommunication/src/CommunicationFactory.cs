/*
 * Tracks the communication controllers and the open port devices for an instrument, and relays
 * alarm, event and property notifications from navigation sensor hubs to its own subscribers.
 * Controllers are registered by UID through the AddController overloads or through Load and Update
 * from XML. Port names are then listed from those controllers, and devices are opened through the
 * controller that lists them. Open devices are shared by port name and reference counted between
 * GetDeviceAddRef and the two release methods. Each hub is subscribed to the relay handlers when
 * it is added and unsubscribed in RemoveController, and the time provider's HaveNshOrEsh flag
 * follows whether hubs are registered.
 */
using Ixmebex.Helpers;
using Ixmebex.Time;
using Ixmebex.UID;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Ixmebex.NSH;


namespace Ixmebex.Communication
{
    // CLASS - CommunicationFactory
    [Serializable]
    public class CommunicationFactory
    {
        /// <summary>
        /// Passed unchanged to every NavigationSensorHub this factory constructs.
        /// </summary>
        bool m_bIsRanger2MiniWithESH = false;
        /// <summary>
        /// Fresh UID used as the source of the ambiguous-network alarm, so that alarm is not tied
        /// to any controller or device.
        /// </summary>
        DeviceUID m_CommsFactoryDeviceUID = null;

        /// <summary>
        /// Open devices keyed by port name, with any iWAND descriptor suffix already stripped; an
        /// entry stays here until a release drops its reference count to zero or below.
        /// </summary>
        Dictionary<string, ICommunicationDevice> m_CommunicationDevices = new Dictionary<string, ICommunicationDevice>();
        /// <summary>
        /// Registered controllers keyed by UID. Navigation hubs are recognised elsewhere by the key
        /// being a NavControllerDeviceUID, not by the value's type.
        /// </summary>
        Dictionary<DeviceUID, ICommunicationsController> m_CommunicationControllers = new Dictionary<DeviceUID, ICommunicationsController>();
        /// <summary>
        /// UID of the last Lodestar controller added through AddController with
        /// ControllerType.LodestarController; null until then. The Lodestar passthrough methods use
        /// it to find that controller.
        /// </summary>
        DeviceUID m_LodestarCommsUID = null;
        /// <summary>
        /// Shared with every hub and passed to each controller's GetPort; its HaveNshOrEsh flag is
        /// kept in step with the registered hubs.
        /// </summary>
        private ITimeProvider m_TimeProvider = null;

        /***************************************************************************************************
         * Alarm / Event notification handling delegates and logic for relaying this information
         * to observers.
         **************************************************************************************************/
        static CommsPortSorter s_CommsSorter = new CommsPortSorter();
        /// <summary>
        /// The four SuperDelegates are created here and never reassigned in this class, so the null
        /// checks in the subscribe, unsubscribe and relay methods always pass.
        /// </summary>
        SuperDelegate m_NavControllerPropertyChangedDelegate = new SuperDelegate("m_NavControllerPropertyChangedDelegate");
        SuperDelegate m_NavControllerConnectedDelegate = new SuperDelegate("m_NavControllerConnectedDelegate");
        public SuperDelegate m_DeviceEventDelegate = new SuperDelegate("m_DeviceEventDelegate");
        public SuperDelegate m_DeviceAlarmDelegate = new SuperDelegate("m_DeviceAlarmDelegate");

        /// <summary>
        /// Throttles CheckForAmbiguousNetworkConfiguration; starts at PCInstrumentTime.MinValue so
        /// the first comparison is made against a time just after that minimum.
        /// </summary>
        PCInstrumentTime m_lastNetworkConfigCheckTime = PCInstrumentTime.MinValue;

        /// <summary>
        /// Creating the factory only stores its settings; no controllers exist until AddController,
        /// Load or Update is called.
        /// </summary>
        public CommunicationFactory(ITimeProvider itp, bool bIsRanger2MiniWithESH)
        {
            m_bIsRanger2MiniWithESH = bIsRanger2MiniWithESH;
            m_TimeProvider = itp;
            m_CommsFactoryDeviceUID = new DeviceUID();
        }
        
        public void CheckForAmbiguousNetworkConfiguration()
        {
            // The check runs at most once per minute, however often this is called. For example,
            // calls at 10:00:00, 10:00:30 and 10:01:05 run the check at 10:00:00 and 10:01:05
            // only.
            if (m_lastNetworkConfigCheckTime + TimeSpan.FromMinutes(1) < PCInstrumentTime.Now)
            {
                // The timestamp is updated before the check runs, so the one-minute throttle still
                // holds if the check takes a long time.
                m_lastNetworkConfigCheckTime = PCInstrumentTime.Now;

                string sErrorText = string.Empty;
                // Each run that is not throttled fires either Raise, with the error text, or
                // Clear, so alarm subscribers get a fresh state at most once a minute.
                if (IPHelpers.CheckForAmbiguousNetworkConfiguration(out sErrorText))
                {
                    m_DeviceAlarmDelegate.Fire(this, new DeviceAlarmEventArgs(m_CommsFactoryDeviceUID, DeviceAlarms.AmbiguousNetworkConfigurationDetected, DeviceAlarmState.Raise, new List<string> { sErrorText }));
                }
                else
                {
                    m_DeviceAlarmDelegate.Fire(this, new DeviceAlarmEventArgs(m_CommsFactoryDeviceUID, DeviceAlarms.AmbiguousNetworkConfigurationDetected, DeviceAlarmState.Clear, new List<string>()));
                }
            }
        }

        /// <summary>
        /// Hands an external device to the Lodestar controller as a passthrough; does nothing for a
        /// null device.
        /// </summary>
        public void AddLodestarpassThroughCommunications(ICommunicationDevice iExternalCommsDevice)
        {
            if (iExternalCommsDevice != null)
            {
                // The Lodestar controller is looked up by the UID recorded when it was added
                // through AddController with ControllerType.LodestarController; without one,
                // nothing is done.
                LodestarController lc = m_LodestarCommsUID == null ? null : m_CommunicationControllers[m_LodestarCommsUID] as LodestarController;
                if (lc != null)
                {
                    lc.AddLodestarComms(iExternalCommsDevice);
                }
            }
        }
        /// <summary>
        /// Reverses AddLodestarpassThroughCommunications for one device, under the same conditions:
        /// a non-null device and a recorded Lodestar controller.
        /// </summary>
        public void RemoveLodestarPassthroughCommunications(ICommunicationDevice iExternalCommsDevice)
        {
            if (iExternalCommsDevice != null)
            {
                LodestarController lc = m_LodestarCommsUID == null ? null : m_CommunicationControllers[m_LodestarCommsUID] as LodestarController;
                if (lc != null)
                {
                    lc.RemoveLodestarComms(iExternalCommsDevice);
                }
            }
        }
        /// <summary>
        /// Unlike the add and remove calls, this needs no device argument and clears the Lodestar
        /// controller as a whole.
        /// </summary>
        public void ClearLodestarPassthroughCommunications()
        {
            LodestarController lc = m_LodestarCommsUID == null ? null : m_CommunicationControllers[m_LodestarCommsUID] as LodestarController;
            if (lc != null)
            {
                lc.ClearLodestarController();
            }
        }

        /// <summary>
        /// Builds the list of port names offered to callers. Navigation and Ethernet controllers
        /// always contribute all their ports. Other controllers contribute all their ports when
        /// bIncludePCPorts is true, and otherwise only names containing "iWAND". Open devices are
        /// then appended if no listed name already covers them.
        /// </summary>
        public List<string> GetAvailablePorts(bool bIncludePCPorts)
        {
            List<string> sAvailablePorts = new List<string>();
            foreach (KeyValuePair<DeviceUID, ICommunicationsController> kvp in m_CommunicationControllers)
            {
                if ((kvp.Value is INavigationController) || (kvp.Value is EthernetController))
                {
                    // InsertRange at index 0 puts these ports ahead of those gathered so far, but
                    // the final Sort decides the order that is returned.
                    sAvailablePorts.InsertRange(0, kvp.Value.GetAvailablePorts());
                }
                else
                {
                    if (bIncludePCPorts)
                    {
                        sAvailablePorts.AddRange(kvp.Value.GetAvailablePorts());
                    }
                    else
                    {
                        List<string> ports = kvp.Value.GetAvailablePorts();
                        for (int i = 0; i < ports.Count; i++)
                        {
                            // With PC ports excluded, the iWAND marker in a name is the only way a
                            // port from a non-navigation, non-Ethernet controller gets listed.
                            if (ports[i].Contains("iWAND"))
                            {
                                sAvailablePorts.Add(ports[i]);
                            }
                        }
                    }
                }
            }

            foreach (KeyValuePair<string, ICommunicationDevice> kvp in m_CommunicationDevices)
            {
                if (kvp.Value != null)
                {
                    bool bAddPort = true;
                    // Open StandardSerial devices follow the PC-port switch. Open UDPPort devices
                    // are never listed, whatever the switch says.
                    if (kvp.Value is StandardSerial)
                    {
                        bAddPort = bIncludePCPorts;
                    }
                    if (kvp.Value is UDPPort)
                    {
                        bAddPort = false;
                    }
                    if (bAddPort)
                    {
                        string sName = kvp.Value.GetName();

                        foreach (string s in sAvailablePorts)
                        {
                            // Matching is by substring, so an open device is skipped when its name
                            // appears inside any listed name. For example, a device named "COM3"
                            // is not added if "COM3" plus a descriptor suffix is already listed.
                            if (s.Contains(sName))
                            {
                                bAddPort = false;
                                break;
                            }
                        }

                        if (bAddPort)
                        {
                            sAvailablePorts.Add(sName);
                        }
                    }
                }
            }

            // The shared static CommsPortSorter fixes the order of the returned list.
            sAvailablePorts.Sort(s_CommsSorter);
            return sAvailablePorts;
        }

        /// <summary>
        /// Same idea filtered to one port type. Non-navigation, non-Ethernet controllers contribute
        /// only when bIncludePCPorts is true, and then without the iWAND filter. Open devices are
        /// matched on port type and deduplicated by exact name.
        /// </summary>
        public List<string> GetAvailablePorts(string sPortType, bool bIncludePCPorts)
        {
            List<string> sAvailablePorts = new List<string>();
            foreach (KeyValuePair<DeviceUID, ICommunicationsController> kvp in m_CommunicationControllers)
            {
                if (kvp.Value != null)
                {
                    if ((kvp.Value is INavigationController) || (kvp.Value is EthernetController))
                    {
                        sAvailablePorts.InsertRange(0, kvp.Value.GetAvailablePorts(sPortType));
                    }
                    else
                    {
                        if (bIncludePCPorts)
                        {
                            sAvailablePorts.AddRange(kvp.Value.GetAvailablePorts(sPortType));
                        }
                    }
                }
            }

            foreach (KeyValuePair<string, ICommunicationDevice> kvp in m_CommunicationDevices)
            {
                if (kvp.Value != null)
                {
                    string sDevPortType = kvp.Value.GetPortType();
                    string sDevName = kvp.Value.GetName();
                    bool bAddPort = true;
                    if (kvp.Value is StandardSerial)
                    {
                        bAddPort = bIncludePCPorts;
                    }
                    // Port types are compared case-insensitively through ToUpper. For example, a
                    // device of type "ncuserial" matches a request for "NCUSerial". A device is
                    // added only when its exact name is not already in the list.
                    if (bAddPort && (sDevPortType.ToUpper() == sPortType.ToUpper()) && !sAvailablePorts.Contains(sDevName))
                    {
                        sAvailablePorts.Add(sDevName);
                    }
                }
            }

            sAvailablePorts.Sort(s_CommsSorter);
            return sAvailablePorts;
        }

        /// <summary>
        /// Returns the ToString text of each non-null controller, in dictionary enumeration order,
        /// without sorting.
        /// </summary>
        public List<string> GetAvailableControllers()
        {
            List<string> sAvailableControllers = new List<string>();
            foreach (KeyValuePair<DeviceUID, ICommunicationsController> kvp in m_CommunicationControllers)
            {
                if (kvp.Value != null)
                {
                    sAvailableControllers.Add(kvp.Value.ToString());
                }
            }
            return sAvailableControllers;
        }

        /// <summary>
        /// Returns a new list, so callers may change it without touching the registry; the
        /// controllers themselves are shared.
        /// </summary>
        public List<ICommunicationsController> GetControllers()
        {
            List<ICommunicationsController> iControllers = new List<ICommunicationsController>();
            foreach (KeyValuePair<DeviceUID, ICommunicationsController> kvp in m_CommunicationControllers)
            {
                if (kvp.Value != null)
                {
                    iControllers.Add(kvp.Value);
                }
            }
            return iControllers;
        }

        /// <summary>
        /// Snapshot of the open device objects. Unlike GetControllers, this does not skip null
        /// values.
        /// </summary>
        public List<ICommunicationDevice> GetCommunicationDevices()
        {
            List<ICommunicationDevice> iCommsDevices = new List<ICommunicationDevice>();
            foreach (KeyValuePair<string, ICommunicationDevice> kvp in m_CommunicationDevices)
            {
                iCommsDevices.Add(kvp.Value);
            }
            return iCommsDevices;
        }

        /// <summary>
        /// Returns an already-open device without changing its reference count. Only when the port
        /// is not open yet does it go through GetDeviceAddRef, which counts the new reference. A
        /// caller that later calls ReleaseDevice therefore affects the count differently depending
        /// on which path was taken.
        /// </summary>
        public ICommunicationDevice GetDevice(string sPort, bool bHighPriority = false)
        {
            ICommunicationDevice iCommsDevice = null;
            if (m_CommunicationDevices != null)
            {
                if (!m_CommunicationDevices.TryGetValue(sPort, out iCommsDevice))
                {
                    iCommsDevice = GetDeviceAddRef(sPort, bHighPriority);
                }
            }
            return iCommsDevice;
        }

        /// <summary>
        /// Opens or reuses a device and adds one reference per call that returns a device. The
        /// first call for a port finds the controller that lists it, opens the port through that
        /// controller and stores it. Later calls with the same key return the stored device. A null
        /// result, such as no controller for the port or a failure in GetPort, leaves no entry and
        /// no count change.
        /// </summary>
        public ICommunicationDevice GetDeviceAddRef(string sPort, bool bHighPriority = false)
        {
            ICommunicationDevice iCommsDevice = null;

            if (!DeviceExists(sPort))
            {
                // Resolved before the try block; a null controller simply leaves the result null.
                ICommunicationsController iController = GetControllerFromPort(sPort);

                try
                {
                    if (iController != null)
                    {
                        // The descriptor is assumed to sit at the end of the name: that many
                        // trailing characters are removed. For example, a listed name of "P"
                        // followed by the descriptor is opened and stored as "P" alone.
                        if (sPort.Contains(DeviceDescriptors.s__iWANDDescriptor))
                        {
                            sPort = sPort.Remove(sPort.Length - DeviceDescriptors.s__iWANDDescriptor.Length, DeviceDescriptors.s__iWANDDescriptor.Length);
                        }

                        iCommsDevice = iController.GetPort(sPort, m_TimeProvider, bHighPriority);
                        if (iCommsDevice != null)
                        {
                            // Guards against a device already stored under the stripped name. If
                            // one exists, the newly opened device is returned and counted but not
                            // stored.
                            if (!m_CommunicationDevices.ContainsKey(sPort))
                            {
                                m_CommunicationDevices.Add(sPort, iCommsDevice);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Exceptions from the controller are logged and swallowed, so the caller just
                    // sees a null device.
                    WindowsEvent.Log(e.ToString());
                }
            }
            else
            {
                iCommsDevice = m_CommunicationDevices[sPort];
            }
            
            if (iCommsDevice != null)
            {
                iCommsDevice.ReferenceCount++;
            }
            return iCommsDevice;
        }

        /// <summary>
        /// Drops one reference. When the count reaches zero or below, the device is closed and
        /// removed. Returns true only when that removal happens. For example, with a count of 2 the
        /// first call returns false and the second closes the port and returns true. If Close
        /// returns false, the device stays registered with its count at or below zero.
        /// </summary>
        public bool ReleaseDevice(string sCommsDeviceName)
        {
            bool bSuccess = false;
            ICommunicationDevice iCommsDevice = null;

            if (DeviceExists(sCommsDeviceName))
            {
                iCommsDevice = m_CommunicationDevices[sCommsDeviceName];
                if (iCommsDevice != null)
                {
                    iCommsDevice.ReferenceCount--;

                    if (iCommsDevice.ReferenceCount <= 0)
                    {
                        if (iCommsDevice.Close())
                        {
                            // Remove from dict of ICommunicationDevices
                            m_CommunicationDevices[sCommsDeviceName] = null;
                            m_CommunicationDevices.Remove(sCommsDeviceName);
                            bSuccess = true;
                        }
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Same counting as ReleaseDevice, but at zero the entry is removed without closing the
        /// port. The device object stays open for whoever still holds it.
        /// </summary>
        public bool ReleaseDeviceDontClose(string sCommsDeviceName)
        {
            bool bSuccess = false;
            ICommunicationDevice iCommsDevice = null;

            if (DeviceExists(sCommsDeviceName))
            {
                iCommsDevice = m_CommunicationDevices[sCommsDeviceName];
                if (iCommsDevice != null)
                {
                    iCommsDevice.ReferenceCount--;

                    if (iCommsDevice.ReferenceCount <= 0)
                    {
                        // Remove from dict of ICommunicationDevices
                        m_CommunicationDevices[sCommsDeviceName] = null;
                        m_CommunicationDevices.Remove(sCommsDeviceName);
                        bSuccess = true;
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Registers any prebuilt controller under uid and returns false if the UID is already
        /// present. Unlike the typed overload, it records no Lodestar UID, subscribes to nothing
        /// and leaves HaveNshOrEsh alone.
        /// </summary>
        public bool AddController(ICommunicationsController ctrl, DeviceUID uid)
        {
            bool bSuccess = false;
            
            if (!m_CommunicationControllers.Keys.Contains(uid))
            {
                m_CommunicationControllers.Add(uid, ctrl);
                bSuccess = true;
            }
            
            return bSuccess;
        }
    
        /// <summary>
        /// Builds a controller of the requested kind and registers it under ControllerID. A
        /// duplicate ID or an unhandled type returns false and creates nothing.
        /// </summary>
        public bool AddController(ControllerType controllerType, DeviceUID ControllerID)
        {
            bool bSuccess = false;
            
            if (m_CommunicationControllers.Keys.Contains(ControllerID) == false)
            {
                switch(controllerType)
                {
                    case ControllerType.SerialController:
                        m_CommunicationControllers.Add(ControllerID, new SerialController());
                        bSuccess = true;
                        break;

                    case ControllerType.NetController:
                        EthernetController iNetController = new EthernetController();
                        m_CommunicationControllers.Add(ControllerID, iNetController);
                        bSuccess = true;
                        break;
                        
                    case ControllerType.LodestarController:
                        // Adding a second Lodestar controller under another ID moves the recorded
                        // UID to it, so the passthrough methods then address only the newest one.
                        m_LodestarCommsUID = ControllerID;
                        m_CommunicationControllers.Add(ControllerID, new LodestarController());
                        bSuccess = true;
                        break;
                        
                    case ControllerType.NavigationController:
                    {
                        // ControllerID is cast with as, so a UID that is not a
                        // NavControllerDeviceUID reaches the hub as null. The connected handler is
                        // passed to the constructor here rather than subscribed afterwards.
                        INavigationController iNavigationController = new NavigationSensorHub(ControllerID as NavControllerDeviceUID, m_TimeProvider, NavControllerConnectedHandler, m_bIsRanger2MiniWithESH, false);
                        if (iNavigationController != null)
                        {
                            // Subscribing the relay handlers with a zero rate argument routes this
                            // hub's alarms, events and property changes through the factory's own
                            // delegates.
                            iNavigationController.SubscribeTo_DeviceAlarms(NavControllerAlarmUpdateHandler, 0);
                            iNavigationController.SubscribeTo_DeviceEvents(NavControllerEventUpdateHandler, 0);
                            iNavigationController.SubscribeTo_NavControllerPropertyChanged(NavControllerPropertyUpdateHandler, 0);
                            m_CommunicationControllers.Add(ControllerID, iNavigationController);
                            // Tells the time provider that a hub is present; RemoveController
                            // recomputes the flag when hubs go away.
                            m_TimeProvider.HaveNshOrEsh = true;
                            bSuccess = true;
                        }
                    }
                        break;

                    case ControllerType.EthernetSerialHub:
                    {
                        // The EthernetSerialHub case builds and registers exactly the same
                        // NavigationSensorHub as the NavigationController case.
                        INavigationController iNavigationController = new NavigationSensorHub(ControllerID as NavControllerDeviceUID, m_TimeProvider, NavControllerConnectedHandler, m_bIsRanger2MiniWithESH, false);
                        if (iNavigationController != null)
                        {
                            iNavigationController.SubscribeTo_DeviceAlarms(NavControllerAlarmUpdateHandler, 0);
                            iNavigationController.SubscribeTo_DeviceEvents(NavControllerEventUpdateHandler, 0);
                            iNavigationController.SubscribeTo_NavControllerPropertyChanged(NavControllerPropertyUpdateHandler, 0);
                            m_CommunicationControllers.Add(ControllerID, iNavigationController);
                            m_TimeProvider.HaveNshOrEsh = true;
                            bSuccess = true;
                        }
                    }
                        break;

                    default:
                        break;
                }
            }
            return(bSuccess);
        }
        
        /// <summary>
        /// Creates a hub from an XML element and registers it under the UID it loaded. The out
        /// parameter is set to the new hub even when registration is refused because the UID is
        /// already present; in that case the hub is unregistered and not subscribed to anything.
        /// </summary>
        public bool AddController(XmlElement item, out INavigationController iNavigationController)
        {
            bool bSuccess = false;
            
            // Only the first descendant element named "UID" is read, to test for a duplicate
            // before registering.
            XmlElement xe = item.GetElementsByTagName("UID")[0] as XmlElement;
            DeviceUID uid = BaseUID.GenerateUIDFromXML(xe) as DeviceUID;

            iNavigationController = new NavigationSensorHub(null, m_TimeProvider, NavControllerConnectedHandler, m_bIsRanger2MiniWithESH, false);
            if (iNavigationController != null)
            {
                iNavigationController.Load(item);

                if (m_CommunicationControllers.Keys.Contains(uid) == false)
                {
                    // The key is the hub's own UID after Load, while the duplicate test used the
                    // UID parsed from the XML.
                    m_CommunicationControllers.Add(iNavigationController.UID, iNavigationController);
                    iNavigationController.SubscribeTo_DeviceAlarms(NavControllerAlarmUpdateHandler, 0);
                    iNavigationController.SubscribeTo_DeviceEvents(NavControllerEventUpdateHandler, 0);
                    iNavigationController.SubscribeTo_NavControllerPropertyChanged(NavControllerPropertyUpdateHandler, 0);
                    bSuccess = true;
                    m_TimeProvider.HaveNshOrEsh = true;
                }
            }
      
            return (bSuccess);
        }
        
        /// <summary>
        /// Removes a navigation controller: it deletes the hub, drops the four subscriptions,
        /// disconnects it, then takes it out of the registry. Any other kind of controller, or an
        /// unknown ID, returns false and stays registered. Exceptions are logged and also give
        /// false.
        /// </summary>
        public bool RemoveController(DeviceUID ControllerID)
        {
            bool bSuccess = false;
            try
            {
                if (m_CommunicationControllers.Keys.Contains(ControllerID))
                {
                    INavigationController iNavigationController = GetCommunicatonsController(ControllerID) as INavigationController;
                    if (iNavigationController != null)
                    {
                        iNavigationController.Delete();
                        iNavigationController.UnSubscribeTo_NavControllerPropertyChanged(NavControllerPropertyUpdateHandler);
                        iNavigationController.UnSubscribeTo_DeviceAlarms(NavControllerAlarmUpdateHandler);
                        iNavigationController.UnSubscribeTo_DeviceEvents(NavControllerEventUpdateHandler);
                        iNavigationController.UnSubscribeTo_NavControllerConnected(NavControllerConnectedHandler);
                        iNavigationController.Disconnect();
                        if (m_CommunicationControllers.Remove(ControllerID))
                        {
                            bSuccess = true;
                            bool bHaveNSH = false;
                            // After a removal, the HaveNshOrEsh flag is recomputed from every
                            // remaining NavigationSensorHub, so it drops to false only when none
                            // are left.
                            foreach (KeyValuePair<DeviceUID, ICommunicationsController> kvp in m_CommunicationControllers)
                            {
                                if (kvp.Value is NavigationSensorHub)
                                {
                                    bHaveNSH = true;
                                }
                            }
                            m_TimeProvider.HaveNshOrEsh = bHaveNSH;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                WindowsEvent.Log(e);
            }
            return(bSuccess);
        }

        /// <summary>
        /// Exact key test on the open-device dictionary, by port name as stored.
        /// </summary>
        bool DeviceExists(string sDeviceName)
        {
            bool bDeviceExists =  m_CommunicationDevices.Keys.Contains(sDeviceName);
            return(bDeviceExists);
        }

        /// <summary>
        /// Picks the controller for a port name. The first controller that lists the exact name
        /// wins. Independently, a name containing ":" is given to the first Ethernet controller
        /// reached in the scan, even if that controller does not list the name. Returns null when
        /// neither rule matches.
        /// </summary>
        private ICommunicationsController GetControllerFromPort(string sPort)
        {
            bool bFound = false;
            ICommunicationsController iControllerFound = null;
            foreach (KeyValuePair<DeviceUID, ICommunicationsController> kvp in m_CommunicationControllers)
            {
                // bFound carries the inner loop's match to the outer loop, which stops on its next
                // pass.
                if (bFound)
                {
                    break;
                }
                if (kvp.Value != null)
                {
                    foreach (string portname in kvp.Value.GetAvailablePorts())
                    {
                        if (!string.IsNullOrEmpty(portname))
                        {
                            if (sPort.Equals(portname))
                            {
                                iControllerFound = kvp.Value;
                                bFound = true;
                                break;
                            }
                        }
                    }
                    // This test runs even when this controller did not list the port. For example,
                    // with "host:port" and an Ethernet controller enumerated before the controller
                    // that lists it, the Ethernet controller is returned.
                    if (sPort.Contains(":"))
                    {
                        if (kvp.Value is EthernetController)
                        {
                            iControllerFound = kvp.Value;
                            break;
                        }
                    }
                }
            }
            
            return iControllerFound;
        }

        /// <summary>
        /// Linear scan comparing keys with the == operator rather than a dictionary lookup. Returns
        /// null when no key matches.
        /// </summary>
        public ICommunicationsController GetCommunicatonsController(DeviceUID ControllerID)
        {
            ICommunicationsController cc = null;
            
            foreach (KeyValuePair<DeviceUID, ICommunicationsController> kvp in m_CommunicationControllers)
            {
                if (kvp.Key == ControllerID)
                {
                    cc = kvp.Value;
                    break;
                }
            }
            return cc;
        }

        /// <summary>
        /// The first key of type NavControllerDeviceUID in dictionary enumeration order is chosen.
        /// The result is null if there is none, or if its value is not an INavigationController.
        /// </summary>
        public INavigationController GetFirstNavigationController()
        {
            INavigationController iNSH = null;
            
            foreach (KeyValuePair<DeviceUID, ICommunicationsController> kvp in m_CommunicationControllers)
            {
                if (kvp.Key is NavControllerDeviceUID)
                {
                    iNSH = kvp.Value as INavigationController;
                    break;
                }
            }
            return iNSH;
        }
        
        /// <summary>
        /// Selected by key type, so an entry whose value is not an INavigationController appears as
        /// null in the list.
        /// </summary>
        public List<INavigationController> GetAllNavigationControllers()
        {
            List<INavigationController> iNSHs = new List<INavigationController>();

            foreach (KeyValuePair<DeviceUID, ICommunicationsController> kvp in m_CommunicationControllers)
            {
                if (kvp.Key is NavControllerDeviceUID)
                {
                    iNSHs.Add(kvp.Value as INavigationController);
                }
            }
            return iNSHs;
        }

        /// <summary>
        /// Returns the keys that GetAllNavigationControllers selects, in the same enumeration
        /// order.
        /// </summary>
        public List<NavControllerDeviceUID> GetNavControllerDeviceUIDs()
        {
            List<NavControllerDeviceUID> iNavControllerDeviceUIDs = new List<NavControllerDeviceUID>();

            foreach (KeyValuePair<DeviceUID, ICommunicationsController> kvp in m_CommunicationControllers)
            {
                if (kvp.Key is NavControllerDeviceUID)
                {
                    iNavControllerDeviceUIDs.Add(kvp.Key as NavControllerDeviceUID);
                }
            }
            return iNavControllerDeviceUIDs;
        }

        /// <summary>
        /// Writes one "NSHs" element under e, with a child per navigation controller. Each child is
        /// named by the controller's full runtime type name and filled by the controller's own
        /// Save. It always returns true.
        /// </summary>
        public bool Save(XmlDocument doc, XmlElement e)
        {
            XmlElement key = doc.CreateElement("NSHs");
            e.AppendChild(key);

            foreach (KeyValuePair<DeviceUID, ICommunicationsController> kvp in m_CommunicationControllers)
            {
                if (kvp.Key is NavControllerDeviceUID)
                {
                    INavigationController iNavigationController = kvp.Value as INavigationController;
                    if (iNavigationController != null)
                    {
                        XmlElement NCC = doc.CreateElement(iNavigationController.GetType().ToString());
                        iNavigationController.Save(doc, NCC);
                        key.AppendChild(NCC);
                    }
                }
            }

            return true;
        }
        
        /// <summary>
        /// Same layout as Save, but only for controllers whose ConfigDataItem flag is set, as
        /// marked by SetAsTemplate. The "NSHs" element is written even when it ends up empty.
        /// </summary>
        public bool GetTemplateData(XmlDocument doc, XmlElement e)
        {
            XmlElement key = doc.CreateElement("NSHs");
            e.AppendChild(key);

            foreach (KeyValuePair<DeviceUID, ICommunicationsController> kvp in m_CommunicationControllers)
            {
                if (kvp.Key is NavControllerDeviceUID)
                {
                    INavigationController iNavigationController = kvp.Value as INavigationController;
                    if ((iNavigationController != null) && (iNavigationController.ConfigDataItem))
                    {
                        XmlElement NCC = doc.CreateElement(iNavigationController.GetType().ToString());
                        iNavigationController.Save(doc, NCC);
                        key.AppendChild(NCC);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Matches the key's exact runtime type, so subclasses of uidType are not removed.
        /// </summary>
        void RemoveControllersOfType(Type uidType)
        {
            List<DeviceUID> iControllersToRemove = new List<DeviceUID>();

            foreach (KeyValuePair<DeviceUID, ICommunicationsController> kvp in m_CommunicationControllers)
            {
                Type UIDType = kvp.Key.GetType();
                if (UIDType == uidType)
                {
                    iControllersToRemove.Add(kvp.Key);
                }
            }

            // Removal happens in a second pass because RemoveController changes the dictionary,
            // which cannot be modified while the first loop enumerates it.
            foreach (DeviceUID uid in iControllersToRemove)
            {
                RemoveController(uid);
            }
        }

        /// <summary>
        /// Replaces every controller keyed by exactly NavControllerDeviceUID with one hub per child
        /// element of e. Returns true if at least one hub was registered.
        /// </summary>
        public bool Load(XmlElement e)
        {
            bool bloadOk = false;

            RemoveControllersOfType(typeof(NavControllerDeviceUID));

            XmlNodeList nl = e.ChildNodes;
            if (nl!=null)
            {
                foreach (XmlElement item in nl)
                {
                    try
                    {
                        // Each child element gets its own fresh hub with a null UID; Load then
                        // gives it the UID from the XML.
                        INavigationController iNavigationController = new NavigationSensorHub(null, m_TimeProvider, NavControllerConnectedHandler, m_bIsRanger2MiniWithESH, false);
                        if (iNavigationController != null)
                        {
                            iNavigationController.SubscribeTo_DeviceAlarms(NavControllerAlarmUpdateHandler, 0);
                            iNavigationController.SubscribeTo_DeviceEvents(NavControllerEventUpdateHandler, 0);
                            iNavigationController.SubscribeTo_NavControllerPropertyChanged(NavControllerPropertyUpdateHandler, 0);
                            iNavigationController.SubscribeTo_NavControllerConnected(NavControllerConnectedHandler, 0);
                            iNavigationController.Load(item);
                            // A UID already in the registry makes Add throw. The catch below logs
                            // it and moves on to the next element, leaving that hub unregistered.
                            m_CommunicationControllers.Add(iNavigationController.UID, iNavigationController);
                            m_TimeProvider.HaveNshOrEsh = true;
                            bloadOk = true;
                        }
                    }
                    catch (Exception e2)
                    {
                        WindowsEvent.Log(e2, "Tried to load a CommsDevice that was not recognized in this version.");
                    }
                }
            }
            
            return(bloadOk);
        }

        /// <summary>
        /// Merges XML into the registry. Hubs whose UID appears are updated in place, unknown UIDs
        /// become new hubs set up as in Load, and registered hubs absent from the XML are kept.
        /// </summary>
        public void Update(XmlElement e)
        {
            // Update existing controllers; load any that are not yet known
            XmlNodeList nl = e.ChildNodes;
            if (nl!=null)
            {
                foreach (XmlElement item in nl)
                {
                    // The UID is read from the first "UID" element inside each item, as in the XML
                    // AddController overload.
                    DeviceUID commsUID = BaseUID.GenerateUIDFromXML(item.GetElementsByTagName("UID")[0] as XmlElement) as DeviceUID;
                    INavigationController iNavigationController = GetCommunicatonsController(commsUID) as INavigationController;
                    if (iNavigationController != null)
                    {
                        iNavigationController.Update(item);
                    }
                    else if (iNavigationController == null)
                    {
                        iNavigationController = new NavigationSensorHub(null, m_TimeProvider, NavControllerConnectedHandler, m_bIsRanger2MiniWithESH, false);
                        if (iNavigationController != null)
                        {
                            iNavigationController.SubscribeTo_DeviceAlarms(NavControllerAlarmUpdateHandler, 0);
                            iNavigationController.SubscribeTo_DeviceEvents(NavControllerEventUpdateHandler, 0);
                            iNavigationController.SubscribeTo_NavControllerPropertyChanged(NavControllerPropertyUpdateHandler, 0);
                            iNavigationController.SubscribeTo_NavControllerConnected(NavControllerConnectedHandler, 0);
                            iNavigationController.Load(item);
                            m_CommunicationControllers.Add(iNavigationController.UID, iNavigationController);
                            m_TimeProvider.HaveNshOrEsh = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets or clears the ConfigDataItem flag on every navigation controller. That flag is what
        /// GetTemplateData and ContainsTemplateData select on.
        /// </summary>
        public void SetAsTemplate(bool bTemplate)
        {
            foreach (KeyValuePair<DeviceUID, ICommunicationsController> kvp in m_CommunicationControllers)
            {
                if (kvp.Key is NavControllerDeviceUID)
                {
                    INavigationController iNavigationController = kvp.Value as INavigationController;
                    if (iNavigationController != null)
                    {
                        iNavigationController.ConfigDataItem = bTemplate;
                    }
                }
            }
        }

        /// <summary>
        /// True as soon as any navigation controller has ConfigDataItem set; the loop still visits
        /// every entry.
        /// </summary>
        public bool ContainsTemplateData()
        {
            bool bHasTemplateData = false;

            foreach (KeyValuePair<DeviceUID, ICommunicationsController> kvp in m_CommunicationControllers)
            {
                if (kvp.Key is NavControllerDeviceUID)
                {
                    INavigationController iNavigationController = kvp.Value as INavigationController;
                    if ( (iNavigationController != null) && (iNavigationController.ConfigDataItem))
                    {
                        bHasTemplateData = true;
                    }
                }
            }

            return bHasTemplateData;
        }
        //********************************************************************
        // Helper functions
        //********************************************************************
        // Find the type of port from the supplied name
        private PortType GetPortType(string sPort)
        {
            // Names containing "NSH Port" map to NCUSerial and every other name maps to
            // StandardSerial, so Unknown is never returned.
            PortType ptPort = PortType.Unknown;
            
            if (sPort.Contains("NSH Port"))
            {
                ptPort = PortType.NCUSerial;
            }
            else
            {
                ptPort = PortType.StandardSerial;
            }
            
            return(ptPort);
        }

        // ALARM and EVENT SUBSCRIPTION MANAGEMENT METHODS
        public bool SubscribeTo_NavControllerConnected(BaseSuperDelegate handler, long nMaxNotifyRateMs)
        {
            bool bSuccess = false;
            if (m_NavControllerConnectedDelegate != null)
            {
                m_NavControllerConnectedDelegate.SubscribeTo(handler, nMaxNotifyRateMs);
                bSuccess = true;
            }
            return bSuccess;
        }

        public void UnSubscribeTo_NavControllerConnected(BaseSuperDelegate handler)
        {
            if (m_NavControllerConnectedDelegate != null)
            {
                m_NavControllerConnectedDelegate.UnSubscribeTo(handler);
            }
        }

        /// <summary>
        /// Outside subscribers receive the property changes that NavControllerPropertyUpdateHandler
        /// relays from every registered hub.
        /// </summary>
        public bool SubscribeTo_NavControllerPropertyChanged(BaseSuperDelegate handler, long nMaxNotifyRateMs)
        {
            bool bSuccess = false;
            if (m_NavControllerPropertyChangedDelegate != null)
            {
                m_NavControllerPropertyChangedDelegate.SubscribeTo(handler, nMaxNotifyRateMs);
                bSuccess = true;
            }
            return bSuccess;
        }

        public void UnSubscribeTo_NavControllerPropertyChanged(BaseSuperDelegate handler)
        {
            if (m_NavControllerPropertyChangedDelegate != null)
            {
                m_NavControllerPropertyChangedDelegate.UnSubscribeTo(handler);
            }
        }

        /// <summary>
        /// Alarm subscribers receive both the relayed hub alarms and the factory's own
        /// ambiguous-network alarm.
        /// </summary>
        public bool SubscribeTo_DeviceAlarms(BaseSuperDelegate DeviceAlarmHandler, long nMaxNotifyRate)
        {
            bool bSuccess = false;
            if (m_DeviceAlarmDelegate != null)
            {
                m_DeviceAlarmDelegate.SubscribeTo(DeviceAlarmHandler, nMaxNotifyRate);
                bSuccess = true;
            }
            return bSuccess;
        }

        /// <summary>
        /// Event subscribers receive the events relayed by NavControllerEventUpdateHandler from
        /// every hub.
        /// </summary>
        public bool SubscribeTo_DeviceEvents(BaseSuperDelegate DeviceEventHandler, long nMaxNotifyRate)
        {
            bool bSuccess = false;
            if (m_DeviceEventDelegate != null)
            {
                m_DeviceEventDelegate.SubscribeTo(DeviceEventHandler, nMaxNotifyRate);
                bSuccess = true;
            }
            return bSuccess;
        }

        public void UnSubscribeTo_DeviceAlarms(BaseSuperDelegate DeviceAlarmHandler)
        {
            if (m_DeviceAlarmDelegate != null)
            {
                m_DeviceAlarmDelegate.UnSubscribeTo(DeviceAlarmHandler);
            }
        }

        public void UnSubscribeTo_DeviceEvents(BaseSuperDelegate DeviceEventHandler)
        {
            if (m_DeviceEventDelegate != null)
            {
                m_DeviceEventDelegate.UnSubscribeTo(DeviceEventHandler);
            }
        }

        /// <summary>
        /// Each entry in the batch is fired separately, with the original hub as sender, so
        /// subscribers can tell which hub changed.
        /// </summary>
        public void NavControllerPropertyUpdateHandler(object sender, IList<EventArgs> eaList)
        {
            foreach (EventArgs ea in eaList)
            {
                if (m_NavControllerPropertyChangedDelegate != null)
                {
                    m_NavControllerPropertyChangedDelegate.Fire(sender, ea);
                }
            }
        }

        /// <summary>
        /// Also passed to each hub's constructor. Hubs built in Load and Update are subscribed with
        /// it as well.
        /// </summary>
        public void NavControllerConnectedHandler(object sender, IList<EventArgs> eaList)
        {
            foreach (EventArgs ea in eaList)
            {
                if (m_NavControllerConnectedDelegate != null)
                {
                    m_NavControllerConnectedDelegate.Fire(sender, ea);
                }
            }
        }

        /// <summary>
        /// Hub alarms and the factory's own network alarm share one delegate, so subscribers tell
        /// them apart by the UID in the arguments.
        /// </summary>
        public void NavControllerAlarmUpdateHandler(object sender, IList<EventArgs> eaList)
        {
            foreach (EventArgs ea in eaList)
            {
                if (m_DeviceAlarmDelegate != null)
                {
                    m_DeviceAlarmDelegate.Fire(sender, ea);
                }
            }
        }

        /// <summary>
        /// Relays hub events one at a time, in batch order.
        /// </summary>
        public void NavControllerEventUpdateHandler(object sender, IList<EventArgs> eaList)
        {
            foreach (EventArgs ea in eaList)
            {
                if (m_DeviceEventDelegate != null)
                {
                    m_DeviceEventDelegate.Fire(sender, ea);
                }
            }
        }

        /// <summary>
        /// The keys are copied to an array first because RemoveController changes the dictionary
        /// during the loop. Only navigation controllers are actually removed; the others stay
        /// registered.
        /// </summary>
        public void Close()
        {
            DeviceUID[] array = m_CommunicationControllers.Keys.ToArray();
            foreach (DeviceUID id in array)
            {
                RemoveController(id);
            }
        }
    }
}
