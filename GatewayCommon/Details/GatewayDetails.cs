/*
 * Stores one JSON file of message history per configuration id, in a portal folder or a capture
 * folder chosen by server type. Save writes the whole object with an end-of-file marker appended,
 * and Load accepts a file only once it ends with that marker, retrying reads until it does.
 * GetInstance and ReLoad load a file and keep the result in a static field per server type.
 * GetAllInstanceMessages first deletes files whose id matches no configuration, then merges the
 * remaining files into one date-ordered list capped at the configured maximum. AddGatewayMessage
 * changes memory only, so Save must follow for the change to reach disk.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using GatewayCommon.Configuration;
using GatewayCommon.Helper;
using GatewayCommon.Utility;
using Newtonsoft.Json;

namespace GatewayCommon.Details
{
    public sealed class GatewayDetails
    {
        /// <summary>
        /// Hold the most recent load for each server type; every GetInstance or ReLoad call
        /// replaces them.
        /// </summary>
        private static GatewayDetails portalInstance;
        private static GatewayDetails captureInstance;

        /// <summary>
        /// A public field, so Json.NET serializes it along with the two flags. Messages keep
        /// insertion order with the oldest at index 0, which AddGatewayMessage relies on when
        /// trimming.
        /// </summary>
        public ObservableCollection<GatewayMessage> GatewayMessages = new ObservableCollection<GatewayMessage>();

        public bool GatewayStatus { get; set; }

        public bool ServiceError { get; set; }

        /// <summary>
        /// Used by JsonConvert when deserializing and by Load as its empty fallback.
        /// </summary>
        public GatewayDetails()
        {
        }

        /// <summary>
        /// Returns null when idConfig is null or the type is neither Portal nor Capture. Otherwise
        /// it never returns null, because Load falls back to an empty object.
        /// </summary>
        public static GatewayDetails GetInstance(GatewayEnum.ServerType serverType, string idConfig = null)
        {
            if (idConfig != null)
                switch (serverType)
                {
                    case GatewayEnum.ServerType.Portal:
                        // Each instance is read from disk again on every call, for the id asked.
                        GatewayDetails.portalInstance = Load(Path.Combine(GatewayConst.PortalDetailsFolder, idConfig + GatewayConst.jsonExtension));
                        return GatewayDetails.portalInstance;
                    case GatewayEnum.ServerType.Capture:
                        GatewayDetails.captureInstance = Load(Path.Combine(GatewayConst.CaptureDetailsFolder, idConfig + GatewayConst.jsonExtension));
                        return GatewayDetails.captureInstance;
                }
            return null;
        }

        public static ObservableCollection<GatewayMessage> GetAllInstanceMessages(GatewayEnum.ServerType serverType)
        {
            // Messages from every file are stamped with their configuration's address before
            // merging, so the caller can tell their sources apart.
            var allMessages = new List<GatewayMessage>();

            try
            {
                if (serverType == GatewayEnum.ServerType.Capture)
                {
                    if (Directory.Exists(GatewayConst.CaptureDetailsFolder))
                    {
                        foreach (string fileDetailPath in Directory.GetFiles(GatewayConst.CaptureDetailsFolder))
                        {
                            //remove the possibles details's files that not in configfiles any more
                            if (!GatewayConfig.GatewayConfigInstance.CaptureConfigs.Where(x => x.Id == Path.GetFileNameWithoutExtension(fileDetailPath)).Any())
                            {
                                GatewayUtility.DeleteFile(Path.Combine(GatewayConst.CaptureDetailsFolder, Path.GetFileNameWithoutExtension(fileDetailPath) + GatewayConst.jsonExtension));
                            }
                        }

                        // The folder is listed again so that files deleted in the pass above are
                        // not loaded.
                        foreach (string fileDetailPath in Directory.GetFiles(GatewayConst.CaptureDetailsFolder))
                        {
                            // The address is null when no configuration matches the file name, and
                            // the messages then carry no address.
                            string address = GatewayUtility.GetCaptureConfigById(Path.GetFileNameWithoutExtension(fileDetailPath))?.Address;
                            foreach (var item in Load(fileDetailPath).GatewayMessages)
                            {
                                item.Address = address;
                                allMessages.Add(item);
                            }
                        }

                        // Keeps the newest entries, then the return flips them back to oldest
                        // first. For example, with a maximum of 3 and dates 1, 2, 4, 5, 7, Take
                        // keeps 7, 5, 4 and the result is 4, 5, 7.
                        allMessages = allMessages.OrderByDescending(x => x.DateMessage).Take(GatewayConfig.GatewayConfigInstance.MaxGatewayMessages).ToList();

                        return new ObservableCollection<GatewayMessage>(allMessages.OrderBy(x => x.DateMessage));
                    }
                }
                else if (serverType == GatewayEnum.ServerType.Portal)
                {
                    if (Directory.Exists(GatewayConst.PortalDetailsFolder))
                    {
                        foreach (string fileDetailPath in Directory.GetFiles(GatewayConst.PortalDetailsFolder))
                        {
                            //remove the possibles details's files that not in configfiles any more
                            if (!GatewayConfig.GatewayConfigInstance.PortalConfigs.Where(x => x.Id == Path.GetFileNameWithoutExtension(fileDetailPath)).Any())
                            {
                                GatewayUtility.DeleteFile(Path.Combine(GatewayConst.PortalDetailsFolder, Path.GetFileNameWithoutExtension(fileDetailPath) + GatewayConst.jsonExtension));
                            }
                        }

                        foreach (var fileDetailPath in Directory.GetFiles(GatewayConst.PortalDetailsFolder))
                        {
                            string address = GatewayUtility.GetPortalConfigById(Path.GetFileNameWithoutExtension(fileDetailPath))?.Address;
                            foreach (var item in Load(fileDetailPath).GatewayMessages)
                            {
                                item.Address = address;
                                allMessages.Add(item);
                            }
                        }

                        allMessages = allMessages.OrderByDescending(x => x.DateMessage).Take(GatewayConfig.GatewayConfigInstance.MaxGatewayMessages).ToList();

                        return new ObservableCollection<GatewayMessage>(allMessages.OrderBy(x => x.DateMessage));
                    }
                }

                // Reached for the SERVICE type, or when the type's folder does not exist.
                return new ObservableCollection<GatewayMessage>();
            }
            catch (Exception ex)
            {
                // Any exception thrown in this method gives an empty list rather than a partial
                // one.
                LogManager.Error("Error when displaying all messages in GetAllInstanceMessages function ", typeof(GatewayDetails), ex);
                return new ObservableCollection<GatewayMessage>();
            }
        }

        /// <summary>
        /// Reads no instance state: it returns a newly loaded object and leaves the static fields
        /// untouched.
        /// </summary>
        public GatewayDetails GetCaptureDetails(string idConfig)
        {
            return Load(Path.Combine(GatewayConst.CaptureDetailsFolder, idConfig + GatewayConst.jsonExtension));
        }

        public GatewayDetails GetPortalDetails(string idConfig)
        {
            return Load(Path.Combine(GatewayConst.PortalDetailsFolder, idConfig + GatewayConst.jsonExtension));
        }

        public static GatewayDetails Load(string jsonFile)
        {
            try
            {
                // A missing file skips the loop and goes straight to the empty fallback.
                if (File.Exists(jsonFile))
                {
                    // Counts read attempts, up to MaxTryTimesReadFile, with no pause between them.
                    int nbtries = 1;
                    do
                    {
                        // FileShare.ReadWrite lets the file open even while another handle has it
                        // open for writing.
                        using (var stream = new FileStream(jsonFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            using (var streamReader = new StreamReader(stream))
                            {
                                string content = streamReader.ReadToEnd();
                                // Content without the trailing marker is treated as incomplete and
                                // read again. If every attempt misses the marker, the loop ends
                                // and an empty object is returned.
                                if (content.EndsWith(GatewayConst.EndOfFile))
                                {
                                    // The content ends with the marker, so LastIndexOf finds that
                                    // trailing copy and only it is cut off before parsing.
                                    content = content.Remove(content.LastIndexOf(GatewayConst.EndOfFile), GatewayConst.EndOfFile.Length);
                                    if (nbtries > 1)
                                    {
                                        LogManager.Debug($"GetDetails success from : {nbtries} Try", typeof(GatewayDetails));
                                    }
                                    return JsonConvert.DeserializeObject<GatewayDetails>(content);
                                }
                            }
                        }

                        nbtries++;
                    } while (nbtries <= GatewayConst.MaxTryTimesReadFile);
                }
            }
            catch (Exception ex)
            {
                // I/O and parse errors are logged and then end in the same empty object as a
                // missing file, so callers cannot tell the two cases apart.
                LogManager.Error("Error loading file " + jsonFile, typeof(GatewayDetails), ex);
            }

            //return an empty gateway details if file not exists
            return new GatewayDetails();
        }

        /// <summary>
        /// Does nothing for a null or empty id. Any type other than Portal, SERVICE included, loads
        /// from the capture folder.
        /// </summary>
        public static void ReLoad(GatewayEnum.ServerType serverType, string idConfig = null)
        {
            if (!string.IsNullOrEmpty(idConfig))
                switch (serverType)
                {
                    case GatewayEnum.ServerType.Portal:
                        portalInstance = Load(Path.Combine(GatewayConst.PortalDetailsFolder, idConfig + GatewayConst.jsonExtension));
                        break;
                    default:
                        captureInstance = Load(Path.Combine(GatewayConst.CaptureDetailsFolder, idConfig + GatewayConst.jsonExtension));
                        break;
                }
        }

        public void Save(GatewayEnum.ServerType serverType, string idConfig = null)
        {
            try
            {
                string serialized = JsonConvert.SerializeObject(this);
                // Load accepts the file only when this marker ends it.
                serialized += GatewayConst.EndOfFile;

                bool isSuccess = false;
                int nbtries = 1;
                Exception error = null;
                do
                {
                    try
                    {
                        // CreateDirectory does nothing when the folder exists, so calling it on
                        // every attempt is harmless.
                        Directory.CreateDirectory(GatewayConst.GatewayDetailsFolder);
                        if (!string.IsNullOrEmpty(idConfig))
                        {
                            Directory.CreateDirectory(GatewayConst.CaptureDetailsFolder);
                            Directory.CreateDirectory(GatewayConst.PortalDetailsFolder);
                        }
                        // With a null id nothing is written, yet the attempt still counts as a
                        // success.
                        if (idConfig != null)
                            if (serverType == GatewayEnum.ServerType.Portal)
                            {
                                File.WriteAllText(Path.Combine(GatewayConst.PortalDetailsFolder, idConfig + GatewayConst.jsonExtension), serialized);
                            }
                            else
                            {
                                // Any type other than Portal, SERVICE included, is written to the
                                // capture folder.
                                File.WriteAllText(Path.Combine(GatewayConst.CaptureDetailsFolder, idConfig + GatewayConst.jsonExtension), serialized);
                            }
                        isSuccess = true;
                        if (nbtries > 1)
                        {
                            LogManager.Debug($"UpdateSerializedMessages success from : {nbtries} Try", typeof(GatewayDetails));
                        }
                    }
                    catch (Exception e)
                    {
                        error = e;
                        // Allows up to 100 attempts with no delay between them. Only the last
                        // exception is kept, for the log below.
                        nbtries++;
                    }
                } while (!isSuccess && nbtries <= 100);

                if (!isSuccess)
                {
                    LogManager.Error("Nb max tries exceeded updating Serialized Messages", typeof(GatewayDetails), error);
                }
            }
            catch (Exception ex)
            {
                LogManager.Error("Error updating Serialized Messages: ", typeof(GatewayDetails), ex);
            }
        }

        /// <summary>
        /// Changes the in-memory list only. Save must be called to persist it.
        /// </summary>
        public void AddGatewayMessage(GatewayMessage message)
        {
            try
            {
                GatewayMessages.Add(message);

                //clear oldest messages when the maximum capacity is reached
                while (this.GatewayMessages.Count > GatewayConfig.GatewayConfigInstance.MaxGatewayMessages)
                {
                    // Drops messages from the front until the count fits. For example, with a
                    // maximum of 2 and [a, b], adding c gives [a, b, c] and then [b, c]. A maximum
                    // of 0 or less empties the list, the new message included.
                    this.GatewayMessages.RemoveAt(0);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so the caller cannot tell whether the message
                // was added.
                LogManager.Error("An error occured on AddGatewayMessage (error not thrown)", typeof(GatewayDetails), ex);
            }
        }
    }
}
