/*
 * Builds a table of effect endpoints at construction and routes calls and event subscriptions to
 * the right entry by device ID. Render endpoints are made for every enumerated device that
 * TelneRia.IsBrinovelDevice accepts, and capture endpoints only when the MVP registry flag is set.
 * The constructor reads three registry flags first, because endpoint creation, the capture count
 * and the preset file choice depend on them. It then fills both arrays, records which entry is the
 * default multimedia endpoint, and finally registers MPS preset files once, guarded by registry
 * markers. Public lookups go through FindExistingDeviceIndex, which searches the array for the
 * device's data flow and yields -1 for unknown devices.
 */
using System;
using System.Text;
using System.ServiceModel;
using System.Security.Principal;
using CoreAudioApi;

namespace TelneRia
{
    /// <summary>
    /// Negative sentinels that lie outside the 0–6 range of the eWavesParams.OUTPUT_MODE_n values.
    /// </summary>
    enum eWavesOutputModes
    {
        MODE_CURRENT = -1,
        MODE_NULL = -2
    }

    public class BrinovelWavesApi
    {
        /// <summary>
        /// Assigned only in InitMemberVars from the registry. MA3 wins over MVP when a preset file
        /// is chosen, and MVP also decides whether capture endpoints exist.
        /// </summary>
        bool m_bIsMA3ModeEnabled;
        bool m_bIsMVPEnabled;
        bool m_bIsPelbeniaEnabled;

        /// <summary>
        /// Fixed-size arrays assigned during construction by
        /// CreateAndInitializeWavesEndpointArrays. They may be empty, and the capture array has
        /// length 0 whenever MVP is off.
        /// </summary>
        WavesEndpoint[] m_wavesRenderEndpoints;
        WavesEndpoint[] m_wavesCaptureEndpoints;
        /// <summary>
        /// Position of the default multimedia endpoint within the matching array, or -1 when that
        /// default device has no valid entry here.
        /// </summary>
        int m_currentWavesRenderIndex = -1;
        int m_currentWavesCaptureIndex = -1;

        /// <summary>
        /// Fans each subscription out to every endpoint in both arrays. The arrays are fixed at
        /// construction, so a handler reaches exactly those endpoints, and removal must pass the
        /// same delegate to detach it from each one.
        /// </summary>
        public event WavesEndpoint.WavesCallbackPresetChangedEvent PresetChangedEvent
        {
            add
            {
                for (int i = 0; i < m_wavesRenderEndpoints.Length; i++)
                {
                    m_wavesRenderEndpoints[i].PresetChangedEvent += value;
                }

                for (int i = 0; i < m_wavesCaptureEndpoints.Length; i++)
                {
                    m_wavesCaptureEndpoints[i].PresetChangedEvent += value;
                }
            }

            remove
            {
                for (int i = 0; i < m_wavesRenderEndpoints.Length; i++)
                {
                    m_wavesRenderEndpoints[i].PresetChangedEvent -= value;
                }

                for (int i = 0; i < m_wavesCaptureEndpoints.Length; i++)
                {
                    m_wavesCaptureEndpoints[i].PresetChangedEvent -= value;
                }
            }
        }

        /// <summary>
        /// Same fan-out as PresetChangedEvent, for parameter-change notifications.
        /// </summary>
        public event WavesEndpoint.WavesCallbackParameterChangedEvent ParameterChangedEvent
        {
            add
            {
                for (int i = 0; i < m_wavesRenderEndpoints.Length; i++)
                {
                    m_wavesRenderEndpoints[i].ParameterChangedEvent += value;
                }

                for (int i = 0; i < m_wavesCaptureEndpoints.Length; i++)
                {
                    m_wavesCaptureEndpoints[i].ParameterChangedEvent += value;
                }
            }

            remove            
            {
                for (int i = 0; i < m_wavesRenderEndpoints.Length; i++)
                {
                    m_wavesRenderEndpoints[i].ParameterChangedEvent -= value;
                }

                for (int i = 0; i < m_wavesCaptureEndpoints.Length; i++)
                {
                    m_wavesCaptureEndpoints[i].ParameterChangedEvent -= value;
                }
            }
        }

        /// <summary>
        /// All device enumeration, registry reads and one-time preset registration run
        /// synchronously inside this constructor.
        /// </summary>
        public BrinovelWavesApi()
        {
            InitMemberVars();
        }

        /// <summary>
        /// Order matters. The flags feed endpoint creation and the capture count, and the arrays
        /// must exist before SetCurrentWavesIndex searches them. Preset setup comes last because it
        /// re-initialises endpoint 0 and recomputes the current index.
        /// </summary>
        private void InitMemberVars()
        {
            m_bIsMA3ModeEnabled = IsMA3Enabled();
            m_bIsMVPEnabled     = IsMAXXVoiceProEnabled();
            m_bIsPelbeniaEnabled = IsPelbeniaEnabled();

            CreateAndInitializeWavesEndpointArrays();
            SetCurrentWavesIndex(EDataFlow.eRender);
            SetCurrentWavesIndex(EDataFlow.eCapture);

            InitEndpointPresetsViaMPSFile();
        }

        /// <summary>
        /// Enumerates endpoints in every state, including disabled, unplugged and not present, so
        /// devices absent right now still get an entry. Each direction is scanned twice: first to
        /// count matches and size the array, then to fill it in the same order. The fill pass
        /// depends on the enumeration returning the same matching devices as the count pass.
        /// Example: four render endpoints, two of which pass IsBrinovelDevice, give an array of
        /// length 2 filled at indices 0 and 1.
        /// </summary>
        private void CreateAndInitializeWavesEndpointArrays()
        {
            MMDeviceEnumerator devEnum = new MMDeviceEnumerator();
            MMDeviceCollection devCollection;
            // count how many endpoints we have
            devCollection = devEnum.EnumerateAudioEndPoints(EDataFlow.eRender, EDeviceState.DEVICE_STATE_UNPLUGGED | EDeviceState.DEVICE_STATE_DISABLED | EDeviceState.DEVICE_STATE_ACTIVE | EDeviceState.DEVICE_STATE_NOTPRESENT);
            int iRenderCount = 0;
            for (int idx = 0; idx < devCollection.Count; idx++)
            {
                MMDevice endPoint = devCollection[idx];
                if (TelneRia.IsBrinovelDevice(endPoint))
                {
                    iRenderCount++;
                }
            }

            m_wavesRenderEndpoints = new WavesEndpoint[iRenderCount];

            devCollection = devEnum.EnumerateAudioEndPoints(EDataFlow.eCapture, EDeviceState.DEVICE_STATE_UNPLUGGED | EDeviceState.DEVICE_STATE_DISABLED | EDeviceState.DEVICE_STATE_ACTIVE | EDeviceState.DEVICE_STATE_NOTPRESENT);
            int iCaptureCount = 0;
            for (int idx = 0; idx < devCollection.Count; idx++)
            {
                MMDevice endPoint = devCollection[idx];
                // m_bIsMVPEnabled does not change inside the loop, so with MVP off no capture
                // endpoint is counted and the array below has length 0.
                if (TelneRia.IsBrinovelDevice(endPoint) && (m_bIsMVPEnabled))
                {
                    iCaptureCount++;
                }
            }

            m_wavesCaptureEndpoints = new WavesEndpoint[iCaptureCount];

            // Enum again and create waves endpoint instances
            devCollection = devEnum.EnumerateAudioEndPoints(EDataFlow.eRender, EDeviceState.DEVICE_STATE_UNPLUGGED | EDeviceState.DEVICE_STATE_DISABLED | EDeviceState.DEVICE_STATE_ACTIVE | EDeviceState.DEVICE_STATE_NOTPRESENT);
            // Reset so the counter now serves as the next free slot while filling.
            iRenderCount = 0;
            for (int idx = 0; idx < devCollection.Count; idx++)
            {
                MMDevice endPoint = devCollection[idx];
                if (TelneRia.IsBrinovelDevice(endPoint))
                {
                    m_wavesRenderEndpoints[iRenderCount] = new WavesEndpoint(endPoint, m_bIsMA3ModeEnabled);
                    iRenderCount++;
                }
            }

            devCollection = devEnum.EnumerateAudioEndPoints(EDataFlow.eCapture, EDeviceState.DEVICE_STATE_UNPLUGGED | EDeviceState.DEVICE_STATE_DISABLED | EDeviceState.DEVICE_STATE_ACTIVE | EDeviceState.DEVICE_STATE_NOTPRESENT);
            iCaptureCount = 0;
            for (int idx = 0; idx < devCollection.Count; idx++)
            {
                MMDevice endPoint = devCollection[idx];
                if (TelneRia.IsBrinovelDevice(endPoint) && (m_bIsMVPEnabled))
                {
                    m_wavesCaptureEndpoints[iCaptureCount] = new WavesEndpoint(endPoint, m_bIsMA3ModeEnabled);
                    iCaptureCount++;
                }
            }
            
        }

        /// <summary>
        /// Render presets are always attempted; capture presets only when MVP is on, matching which
        /// capture endpoints were created.
        /// </summary>
        private void InitEndpointPresetsViaMPSFile()
        {            
                InitDefaultRenderPresetsViaMPSFile();

                if (m_bIsMVPEnabled)
                {
                    InitTorritixDefaultPresetsViaMPSFileForMVP();
                }                            
        }

        /// <summary>
        /// Registers the MPS file that contains the Waves MAAP parameters and the default sound modes 
        /// and EQ filters for the render endpoints.
        /// </summary>
        private void InitDefaultRenderPresetsViaMPSFile()
        {
            // Registration goes through render endpoint 0, so with no render endpoints there is
            // nothing to register through.
            if (m_wavesRenderEndpoints.Length == 0)
            {
                return;
            }

            CRegistryIO cRegIo = new CRegistryIO();
            string strManualConfigOccuredKey = "MPSInitOccurred";
            string strTrue = "True";
            string strMpsFilePath = Environment.SystemDirectory;
            bool wep_bDefaultPresetLoaded = false;

            cRegIo.SetManualConfigToAudioSubKey();
            // A null read means the marker was never written, and only that case registers a file;
            // any stored value, not just "True", skips the block.
            string strManualFactoryConfigOcurredKey = cRegIo.Read(strManualConfigOccuredKey);
            if (strManualFactoryConfigOcurredKey == null)
            {                               
               // MA3 is checked first, so with both MA3 and MVP set the path becomes
               // SystemDirectory + "\WavesPresetsMA3.mps"; with neither set, the MA4 file is used.
               if (m_bIsMA3ModeEnabled)
               {
                   strMpsFilePath += @"\WavesPresetsMA3.mps";
               }
               else if (m_bIsMVPEnabled)
               {
                   strMpsFilePath += @"\WavesPresetsMVPRender.mps";
               }
               else
               {
                   strMpsFilePath += @"\WavesPresetsMA4.mps";
               }

               // Only the first render endpoint registers the file; the other render endpoints are
               // not touched here.
               wep_bDefaultPresetLoaded = m_wavesRenderEndpoints[0].WavesPreset_RegisterFile(false, strMpsFilePath, "", 0);                               
               if (wep_bDefaultPresetLoaded == true)
               {
                   // The marker is written only on success, so a failed registration is tried
                   // again the next time this class is constructed.
                   cRegIo.Write(strManualConfigOccuredKey, strTrue);
                   if (m_bIsPelbeniaEnabled == true)
                   {
                       // Runs before endpoint 0 is re-created below, so the new instance is built
                       // after both files are registered.
                       InitPelbeniaPresetsViaMPSFile();
                   }

                   // Have to instantiate a new Waves Endpoint object or Effect Shell won't get notified of new MPS file                   
                   UnInitWavesEndpoint(m_wavesRenderEndpoints[0]);
                   // InitWavesEndpoint also recomputes m_currentWavesRenderIndex for the
                   // re-created endpoint.
                   InitWavesEndpoint(m_wavesRenderEndpoints[0]);
               }
            }
        }

        /// <summary>
        /// Uses its own marker, PelbeniaMPSInitOccurred, but is reached only from the main render
        /// registration, so it runs only on the pass where that registration first succeeds.
        /// </summary>
        private void InitPelbeniaPresetsViaMPSFile()
        {
            if (m_wavesRenderEndpoints.Length == 0)
            {
                return;
            }

            CRegistryIO cRegIo = new CRegistryIO();
            string strManualConfigOccuredKey = "PelbeniaMPSInitOccurred";
            string strTrue = "True";
            string strMpsFilePath = Environment.SystemDirectory;
            bool wep_bDefaultPresetLoaded = false;

            cRegIo.SetManualConfigToAudioSubKey();
            string strManualFactoryConfigOcurredKey = cRegIo.Read(strManualConfigOccuredKey);
            if (strManualFactoryConfigOcurredKey == null)
            {
                // Same precedence as the main render file: MA3, then MVP, then MA4.
                if (m_bIsMA3ModeEnabled)
                {
                    strMpsFilePath += "\\MA3_BRIVOLIA.mps";
                }
                else if (m_bIsMVPEnabled)
                {
                    strMpsFilePath += "\\MVP_BRIVOLIA.mps";
                }
                else
                {
                    strMpsFilePath += "\\MA4_BRIVOLIA.mps";
                }

                // Registered under the "BRIVOLIA" name, unlike the main render file, which passes an
                // empty name.
                wep_bDefaultPresetLoaded = m_wavesRenderEndpoints[0].WavesPreset_RegisterFile(false, strMpsFilePath, "BRIVOLIA", 0);
                if (wep_bDefaultPresetLoaded == true)
                {
                    // There is no endpoint re-init here because the caller re-creates endpoint 0
                    // right after this returns.
                    cRegIo.Write(strManualConfigOccuredKey, strTrue);
                }
            }
        }        

        /// <summary>
        /// Registers the MPS file that contains the Waves MAAP parameters and the default sound modes 
        /// and EQ filters for the capture endpoints with MVP.
        /// </summary>
        private void InitTorritixDefaultPresetsViaMPSFileForMVP()
        {
            // Capture presets go through capture endpoint 0, so with none created the method
            // returns early, before its ResetAudioSubKey call.
            if (m_wavesCaptureEndpoints.Length == 0)
            {
                return;
            }

            CRegistryIO cRegIo = new CRegistryIO();
            string strManualConfigOccuredKey = "MPSInitOccurredForMVP";
            string strTrue = "True";
            string strMpsFilePath = Environment.SystemDirectory;
            bool wep_bDefaultPresetLoaded = false;

            cRegIo.SetManualConfigToAudioSubKey();
            string strManualFactoryConfigOcurredKey = cRegIo.Read(strManualConfigOccuredKey);
            // Same one-time guard as the render path, with its own marker, MPSInitOccurredForMVP.
            if (strManualFactoryConfigOcurredKey == null)
            {                
                strMpsFilePath += @"\WavesPresetsMVPCapture.mps";                

                // This path saves a default rather than registering a file. The subtype mask is
                // SUBTYPE_MAXXVOICEPRO_OFF | SUBTYPE_MAXXBEAM_SINGLE_SPEAKER = 0x1 | 0x4 = 5.
                wep_bDefaultPresetLoaded = m_wavesCaptureEndpoints[0].WavesPreset_SaveDefault_gen((int)(eWavesMVPSubtypes.SUBTYPE_MAXXVOICEPRO_OFF | eWavesMVPSubtypes.SUBTYPE_MAXXBEAM_SINGLE_SPEAKER), strMpsFilePath);
                if (wep_bDefaultPresetLoaded == true)
                {
                    // Written only on success, so a failed save is retried on the next
                    // construction.
                    cRegIo.Write(strManualConfigOccuredKey, strTrue);

                    // Have to instantiate a new Waves Endpoint object or
                    // Effect Shell won't get notified of new MPS file
                    UnInitWavesEndpoint(m_wavesCaptureEndpoints[0]);
                    InitWavesEndpoint(m_wavesCaptureEndpoints[0]);
                }
            }

            // Only this method resets the audio subkey afterwards; the render and Pelbenia paths
            // leave it set.
            cRegIo.ResetAudioSubKey();            
        }
       
        private void UnInitWavesEndpoint(WavesEndpoint wavesEndpoint)
        {
            // Paired with InitWavesEndpoint; callers tear down and rebuild the same instance
            // rather than replacing the array entry.
            wavesEndpoint.UnInitializeWaves();
        }

        private bool IsValidWavesEndpoint(MMDevice theDevice)
        {
            // The index means something only in the array for the device's data flow, so the
            // branch below picks the array the same way FindExistingDeviceIndex searched it.
            int theIndex = FindExistingDeviceIndex(theDevice);
            if (theIndex == -1)
            {
                return false;
            }
            WavesEndpoint wavesEndpoint;
            if (theDevice.DataFlow == EDataFlow.eRender)
            {
                wavesEndpoint = m_wavesRenderEndpoints[theIndex];
            }
            else
            {
                // FindExistingDeviceIndex returns -1 for anything but render or capture, so only
                // capture devices reach this branch.
                wavesEndpoint = m_wavesCaptureEndpoints[theIndex];
            }

            return wavesEndpoint.IsValidWavesEndpoint();
        }

        /// <summary>
        /// Asks Windows for the default multimedia endpoint of the given direction and stores its
        /// array position, or -1 if it has no valid entry. Called once per direction from
        /// InitMemberVars and again after each endpoint re-initialisation.
        /// </summary>
        private void SetCurrentWavesIndex(EDataFlow direction)
        {
            MMDeviceEnumerator devEnum = new MMDeviceEnumerator();
            MMDevice endPoint;
            if (direction == EDataFlow.eAll || direction == EDataFlow.eRender)
            {
                endPoint = devEnum.GetDefaultAudioEndpoint(EDataFlow.eRender, ERole.eMultimedia);

                 if ( IsValidWavesEndpoint(endPoint) == true )
                 {
                    // Searches a second time; the result equals the index IsValidWavesEndpoint
                    // already found.
                    m_currentWavesRenderIndex = FindExistingDeviceIndex(endPoint);
                 }
                 else
                 {   
                     m_currentWavesRenderIndex = -1;
                 }
            }
            else if (direction == EDataFlow.eAll || direction == EDataFlow.eCapture)
            {
                endPoint = devEnum.GetDefaultAudioEndpoint(EDataFlow.eCapture, ERole.eMultimedia);

                if ( IsValidWavesEndpoint(endPoint) == true )
                 {
                    m_currentWavesCaptureIndex = FindExistingDeviceIndex(endPoint);
                 }
                 else
                 {
                     m_currentWavesCaptureIndex = -1;
                 }
            }
        }

        private void InitWavesEndpoint(WavesEndpoint wavesEndpoint)
        {            
            wavesEndpoint.InitializeWaves();
            // The re-created endpoint may be the default one, so the current index for its
            // direction is recomputed.
            SetCurrentWavesIndex(wavesEndpoint.DataFlow);
        }

        /// <summary>
        /// Linear search comparing endpoint IDs with string.Compare, which returns 0 for equal
        /// strings; the first match wins. Example: render IDs {A, B} and a render device with ID B
        /// give 1. Devices whose data flow is neither render nor capture always yield -1.
        /// </summary>
        private int FindExistingDeviceIndex(MMDevice theDevice)
        {
            int index = -1; // An invalid index number. Return this if we didn't find the endpoint.

            EDataFlow eDataflow = theDevice.DataFlow;
            if (eDataflow == EDataFlow.eRender)
            {
                for (int i = 0; i < m_wavesRenderEndpoints.Length; i++)
                {
                    int indicator = string.Compare(theDevice.ID, m_wavesRenderEndpoints[i].ID);
                    if (indicator == 0)
                    {
                        index = i;
                        break;
                    }
                }                
            }
            else if (eDataflow == EDataFlow.eCapture)
            {
                for (int i = 0; i < m_wavesCaptureEndpoints.Length; i++)
                {
                    int indicator = string.Compare(theDevice.ID, m_wavesCaptureEndpoints[i].ID);
                    if (indicator == 0)
                    {
                        index = i;
                        break;
                    }
                }
            }

            return index;
        }

        /// <summary>
        /// Returns the entry for the device, or null when the device has none, which lets the
        /// public methods skip unknown devices.
        /// </summary>
        private WavesEndpoint FindExistingWavesEndpoint(MMDevice theDevice)
        {
            WavesEndpoint wavesEndpoint = null;

            int index = FindExistingDeviceIndex(theDevice);
            if ( index == -1 )
            {
                return null;
            }

            if (theDevice.DataFlow == EDataFlow.eCapture)
            {
                wavesEndpoint = m_wavesCaptureEndpoints[index];
            }
            else
            {
                wavesEndpoint = m_wavesRenderEndpoints[index];
            }
            return wavesEndpoint;
        }
        
        /// <summary>
        /// Opens a fresh CRegistryIO, points it at the audio manual-configuration subkey and reads
        /// the binary value "MA3". Only the exact string "1" counts as enabled; a missing value,
        /// "0" or anything else gives false.
        /// </summary>
        public Boolean IsMA3Enabled()
        {
            CRegistryIO cRegIo = new CRegistryIO();
            StringBuilder sbMa3Key;
            string strMa3KeyValueName = "MA3";
            string strMa3KeyValue = null;
            bool bMa3KeyDetected = false;

            sbMa3Key = new StringBuilder(String.Empty);

            cRegIo.SetManualConfigToAudioSubKey();
            sbMa3Key.Append(cRegIo.ManualConfigurationKey);
            strMa3KeyValue = cRegIo.ReadBinaryValue(sbMa3Key.ToString(), strMa3KeyValueName);

            if ((strMa3KeyValue != null) && (strMa3KeyValue == "1"))
            {
                bMa3KeyDetected = true;
            }

            return bMa3KeyDetected;
        }

        /// <summary>
        /// Same check as IsMA3Enabled, for the value "MVP". Its result decides whether capture
        /// endpoints are created and which render preset file is chosen.
        /// </summary>
        public Boolean IsMAXXVoiceProEnabled()
        {
            CRegistryIO cRegIo = new CRegistryIO();
            StringBuilder sbMaxxVoiceProKey;
            string strMaxxVoiceProKeyValueName = "MVP";
            string strMaxxVoiceProKeyValue = null;
            bool bMaxxVoiceProKeyDetected = false;

            sbMaxxVoiceProKey = new StringBuilder(String.Empty);

            cRegIo.SetManualConfigToAudioSubKey();
            sbMaxxVoiceProKey.Append(cRegIo.ManualConfigurationKey);
            strMaxxVoiceProKeyValue = cRegIo.ReadBinaryValue(sbMaxxVoiceProKey.ToString(), strMaxxVoiceProKeyValueName);

            if ((strMaxxVoiceProKeyValue != null) && (strMaxxVoiceProKeyValue == "1"))
            {
                bMaxxVoiceProKeyDetected = true;
            }

            return bMaxxVoiceProKeyDetected;
        }

        /// <summary>
        /// Same check for the value "Pelbenia", which decides only whether the extra BRIVOLIA
        /// preset file is registered.
        /// </summary>
        public Boolean IsPelbeniaEnabled()
        {
            CRegistryIO cRegIo = new CRegistryIO();
            StringBuilder sbPelbeniaKey;
            string strPelbeniaKeyValueName = "Pelbenia";
            string strPelbeniaKeyValue = null;
            bool bPelbeniaKeyDetected = false;

            sbPelbeniaKey = new StringBuilder(String.Empty);

            cRegIo.SetManualConfigToAudioSubKey();
            sbPelbeniaKey.Append(cRegIo.ManualConfigurationKey);
            strPelbeniaKeyValue = cRegIo.ReadBinaryValue(sbPelbeniaKey.ToString(), strPelbeniaKeyValueName);

            if ((strPelbeniaKeyValue != null) && (strPelbeniaKeyValue == "1"))
            {
                bPelbeniaKeyDetected = true;
            }

            return bPelbeniaKeyDetected;
        }        

        /// <summary>
        /// Returns -1 when the device has no entry or when the endpoint call throws, since the
        /// exception is caught here. Otherwise it returns the value the endpoint writes through the
        /// pointer to the local.
        /// </summary>
        public unsafe int GetActiveSoundModeFromWavesDatabase(MMDevice theDevice)
        {
            int iActiveSoundMode = -1;
            int theIndex = FindExistingDeviceIndex(theDevice);
            if (theIndex != -1)
            {
                WavesEndpoint wavesEndpoint;
                if( theDevice.DataFlow == EDataFlow.eCapture )
                {
                    wavesEndpoint = m_wavesCaptureEndpoints[ theIndex ];
                }
                else
                {
                   wavesEndpoint = m_wavesRenderEndpoints[ theIndex ];
                }
                
                try
                {
                    // Only the sound-mode pointer is supplied; null is passed for the other
                    // output.
                    wavesEndpoint.WavesPreset_GetActiveTorritix(true, null, &iActiveSoundMode);
                }
                catch (Exception ex)
                {
                    
                }
            }
            
            return iActiveSoundMode;
        }

        /// <summary>
        /// -1 means the device has no entry; exceptions from the endpoint call reach the caller.
        /// </summary>
        public unsafe int GetOutputType(MMDevice theDevice)
        {
            int iOutputType = -1;   //Default
            
            WavesEndpoint wavesEndpoint = FindExistingWavesEndpoint(theDevice);
            if ( wavesEndpoint != null )
            {
                // Mirror of the sound-mode query: the output-type pointer is supplied and null is
                // passed for the other output.
                wavesEndpoint.WavesPreset_GetActiveEQ(false, &iOutputType, null);
            }

            return iOutputType;
        }

        /// <summary>
        /// Forwards every argument unchanged to the device's endpoint; for an unknown device the
        /// call does nothing.
        /// </summary>
        public void UpdateParameter(MMDevice theDevice, eWavesParams wavesCommand, int iValue, bool bMAXXVoiceProMicEnable, bool bMAXXVoiceProMicBeamEnable, eWavesMVPSubtypes theMvpSubType, bool bMaxxAudioEnable, bool bMaxxVolumeEnable, bool bWavesLevelerEnable, eWavesSubtypes wavesLevelerMode)
        {
            WavesEndpoint wavesEndpoint = FindExistingWavesEndpoint(theDevice);
            if (wavesEndpoint == null)
            {
                return;
            }

            wavesEndpoint.UpdateParameter(wavesCommand, iValue, bMAXXVoiceProMicEnable, bMAXXVoiceProMicBeamEnable, theMvpSubType, bMaxxAudioEnable, bMaxxVolumeEnable, bWavesLevelerEnable, wavesLevelerMode);
        }

    }
}
