/*
 * Polls the watched folders of one Capture configuration and sends each top-level file in them to
 * Capture. For each folder, access is checked first, and a failure is reported and the folder
 * skipped. For each file, the content hash is taken, buyer ids become display names, and the file
 * is moved into a per-configuration working folder before it is sent. The outcome decides whether
 * that copy is deleted or moved under a fresh guid folder, and the hash links the outcome to the
 * file's history row.
 */
using GatewayCommon;
using GatewayCommon.Configuration;
using GatewayCommon.Configuration.Capture;
using GatewayCommon.Data;
using GatewayCommon.Helper;
using GatewayCommon.Resources;
using GatewayCommon.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using static GatewayCommon.Utility.GatewayEnum;

namespace GatewayProcessing
{
    public static partial class GatewayProcess
    {
        /// <summary>
        /// Sends each file at the top of the configuration's watched folders to Capture with the
        /// folder's buyers. The file is claimed by a move to InProgress\&lt;config id&gt;, then ends in
        /// ...\Success\&lt;guid&gt;\ (KeepSuccessFiles) or is deleted, or in ...\Error\&lt;guid&gt;\, the path the
        /// history's resend cuts back to the watched folder. Each outcome is a history row; a
        /// read-only file stays in place with one row, which its outcome later updates.
        /// </summary>
        private static void SendFolderDocuments(Link link)
        {
            // A null configuration gives an empty folder list, so nothing is sent; config.Id is
            // only read inside the loop.
            CaptureConfig config = GatewayUtility.GetCaptureConfigById(link.Connection.Id);
            var db = new DbAccess();
            // Buyer names are fetched lazily, once per pass, and only when a first file is found;
            // the same map serves every folder.
            Dictionary<string, string> buyerNames = null;
            foreach (Folder folder in config?.Folders ?? new List<Folder>())
            {
                if (!GatewayUtility.CheckFolderAccess(folder.Path, folder.UseRemoteFolder, folder.RemoteFolderParams, out string errorText))
                {
                    // Said once until the folder is reachable again.
                    if (link.InaccessibleFolders.Add(folder.Path))
                    {
                        AddMessage(link, errorText + " " + folder.Path, GatewayConst.ErrColor, link.Connection.GatewayDetails.GatewayStatus);
                    }
                    continue;
                }
                // Clearing the path here lets a later outage of this folder be reported again.
                link.InaccessibleFolders.Remove(folder.Path);

                // GetFiles is not recursive, so claimed files under the InProgress subfolder are
                // never picked up again.
                foreach (string file in Directory.GetFiles(folder.Path))
                {
                    // Checked before each file; files not reached stay in the folder for a later
                    // pass.
                    if (link.Connection.CancelReconnection)
                    {
                        return;
                    }
                    try
                    {
                        string name = Path.GetFileName(file);
                        // A file still being written cannot be read yet: it waits for the next pass.
                        string checksum = Encryption.LogSHA256HashFromFile(file);
                        if (buyerNames == null)
                        {
                            // Set before the fetch so that a failed fetch is not retried for each
                            // file; names then fall back to ids.
                            buyerNames = new Dictionary<string, string>();
                            try
                            {
                                buyerNames = CaptureHelper.GetCaptureBuyers(config, GatewayConfig.GatewayConfigInstance.ProxyConfig).ToDictionary(b => b.Id, b => b.Name);
                            }
                            catch (Exception ex)
                            {
                                LogManager.Error(link.Connection.ServerLogPart + "Buyer names not available", typeof(GatewayProcess), ex);
                            }
                        }
                        // Ids without a known name are kept as they are, e.g. Buyers ["b1","b9"]
                        // with map {b1: North} gives ["North","b9"].
                        List<string> names = folder.Buyers.Select(id => buyerNames.TryGetValue(id, out string buyer) ? buyer : id).ToList();

                        if (File.GetAttributes(file).HasFlag(FileAttributes.ReadOnly))
                        {
                            // The file is hashed on every pass while it stays read-only, but a row
                            // is added only when no row with this checksum exists.
                            if (!db.GetHistoricItemsWithErrorAndChecksum(checksum).Any())
                            {
                                db.HistoricItemInsertion(config.Id, (int)HistoricItemStatus.Error, file, names, DateTime.Now.ToString(GatewayConst.DateFormat), Resource.HistoricUI_ReadOnlyError, checksum);
                            }
                            continue;
                        }

                        // E.g. folder C:\In, config id 7 and a.pdf give C:\In\InProgress\7\a.pdf.
                        string claimed = Path.Combine(folder.Path, GatewayConst.InProgressFolder, config.Id, name);
                        Directory.CreateDirectory(Path.GetDirectoryName(claimed));
                        // File.Move throws if the claimed name already exists; the outer catch
                        // then logs it and the file stays where it is.
                        File.Move(file, claimed);

                        string error = null;
                        try
                        {
                            CaptureHelper.SendDocument(config, GatewayConfig.GatewayConfigInstance.GatewayId, folder.Buyers, claimed, GatewayConst.GatewaySourceProduct);
                        }
                        catch (Exception ex)
                        {
                            // Send failures are caught here, not in the outer catch, so the file
                            // is still moved and recorded.
                            error = ex.GetBaseException().Message;
                        }

                        // A deleted success file is recorded under its original watched-folder
                        // path.
                        string target = file;
                        if (error == null && !config.KeepSuccessFiles)
                        {
                            File.Delete(claimed);
                        }
                        else
                        {
                            // The guid folder keeps files with the same name from colliding, e.g.
                            // ...\InProgress\7\Error\<guid>\a.pdf.
                            target = Path.Combine(folder.Path, GatewayConst.InProgressFolder, config.Id, error == null ? GatewayConst.SuccessFolder : GatewayConst.ErrorFolder, Guid.NewGuid().ToString(), name);
                            Directory.CreateDirectory(Path.GetDirectoryName(target));
                            File.Move(claimed, target);
                        }

                        int status = (int)(error == null ? HistoricItemStatus.Success : HistoricItemStatus.Error);
                        // A row left by the read-only branch is updated with the outcome instead
                        // of adding a second row.
                        if (db.GetHistoricItemsWithErrorAndChecksum(checksum).Any())
                        {
                            db.UpdateHistoricItem(checksum, error, status, target);
                        }
                        else
                        {
                            db.HistoricItemInsertion(config.Id, status, target, names, DateTime.Now.ToString(GatewayConst.DateFormat), error, checksum);
                        }
                        // Only failures reach the live messages; successes show up in the history
                        // only.
                        if (error != null)
                        {
                            AddMessage(link, Resource.Gateway_FolderCapture_ErrorSendDocument + " " + name + " : " + error, GatewayConst.ErrColor, link.Connection.GatewayDetails.GatewayStatus);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Hashing, move and database failures are logged for this file only, and
                        // the loop goes on; a failure before the move leaves the file for the next
                        // pass.
                        LogManager.Error(link.Connection.ServerLogPart + "Error while processing " + file, typeof(GatewayProcess), ex);
                    }
                }
            }
        }
    }
}
