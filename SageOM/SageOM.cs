using GatewayCommon;
using GatewayCommon.Details;
using GatewayCommon.Helper;
using GatewayCommon.Models;
using GatewayCommon.Models.Sage;
using GatewayCommon.Resources;
using GatewayCommon.Utility;
using GatewayCommon.Utility.SageUtility;
using Objets100cLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using AccountType = GatewayCommon.Utility.GatewayEnum.AccountType;
using AnalyticalTypeValue = GatewayCommon.Utility.GatewayEnum.AnalyticalTypeValue;
using BasicPlan = GatewayCommon.Models.Sage.BasicPlan;
using FreeInformation = GatewayCommon.Models.Sage.FreeInformation;
using ImportType = GatewayCommon.Utility.GatewayEnum.ImportType;
using JournalType = Objets100cLib.JournalType;
using Meaning = GatewayCommon.Utility.GatewayEnum.Meaning;
using ReglementRepartitionType = Objets100cLib.ReglementRepartitionType;
using RepartitionType = Objets100cLib.RepartitionType;

namespace SageOM
{
    public partial class SageOM
    {
        /// <summary>
        /// Open connection with BSCPTAApplication100c
        /// </summary>
        /// <param name="baseCompta"></param>
        public static void OpenConnection(IBSCPTAApplication3 baseCompta, string requestId, string logServerPart)
        {
            // Open is only called when the application is not already open, so calling this on an
            // open connection does nothing except skip the logs.
            if (!baseCompta.IsOpen)
            {
                LogManager.Debug(logServerPart + string.Format("[{0}] - Open connection...", requestId), typeof(SageOM));
                baseCompta.Open();
                LogManager.Debug(logServerPart + string.Format("[{0}] - Connection opened", requestId), typeof(SageOM));
            }
        }

        /// <summary>
        /// Closing connection with BSCPTAApplication100c
        /// </summary>
        /// <param name="baseCompta"></param>
        public static void CloseConnection(IBSCPTAApplication3 baseCompta, string requestId, string logServerPart)
        {
            // Any exception from Close is logged and swallowed, because this runs in the finally
            // blocks of DoImport and DoExport, and a throw here would replace the response those
            // methods are about to return.
            try
            {
                // The null check lets callers pass an application that was never created; an
                // already closed one is left alone.
                if (baseCompta != null && baseCompta.IsOpen)
                {
                    baseCompta.Close();
                }
            }
            catch (Exception e)
            {
                LogManager.Error(logServerPart + string.Format("[{0}] - Error on close connection", requestId), typeof(SageOM), e);
            }
        }

        /// <summary>
        /// Delegates directly to DoImport with the same arguments.
        /// </summary>
        public static SageImportResponseBody ProcessingSageImport(SageImportBody importRequestBody, string requestId, string logServerPart, GatewayDetails gatewayDetails)
        {
            return DoImport(importRequestBody, requestId, logServerPart, gatewayDetails);
        }

        /// <summary>
        /// Get Importing data from database (Client accounts, Simple accounts, supplier account, Vat accounts, Journals, Analytic breakdown, Analytic ventilate grids, Free information)
        /// </summary>
        /// <returns></returns>
        public static SageImportResponseBody DoImport(SageImportBody requestBody, string requestId, string logServerPart, GatewayDetails gatewayDetails)
        {
            // Each import request gets its own application object and its own connection, which
            // the finally block closes whatever the outcome.
            BSCPTAApplication100c baseCompta = new BSCPTAApplication100c();
            var retour = new SageImportResponseBody();
            // ImportType is copied before the try block, so the response names the requested
            // import even when connecting or reading fails.
            retour.ImportType = requestBody.ImportType;
            try
            {
                baseCompta.CompanyServer = requestBody.SageConfiguration.ServerName;
                baseCompta.CompanyDatabaseName = requestBody.SageConfiguration.DatabaseName;

                // CompanyName is only assigned when a value is configured; an empty or null value
                // leaves the application's own setting unchanged.
                if (!string.IsNullOrEmpty(requestBody.SageConfiguration.JalratoCompanyName))
                {
                    baseCompta.CompanyName = requestBody.SageConfiguration.JalratoCompanyName;
                }

                baseCompta.Loggable.UserName = requestBody.SageConfiguration.Login;
                baseCompta.Loggable.UserPwd = requestBody.SageConfiguration.Password;
                // Server, database, optional company name and credentials are all assigned before
                // the connection is opened.
                OpenConnection(baseCompta, requestId, logServerPart);

                // Each case fills Result with one kind of reference data; an ImportType value not
                // listed here leaves Result at whatever value the response body was created with.
                switch (requestBody.ImportType)
                {
                    case ImportType.ClientAccount:
                        // Cast<object>().ToList() turns each typed list into a list of objects, so
                        // every case can store its result in the same Result property.
                        retour.Result = ImportClientAccounts(baseCompta, requestId, logServerPart).Cast<object>().ToList();
                        break;

                    case ImportType.ChargeAccount:
                        retour.Result = ImportSimpleAccounts(baseCompta, requestId, logServerPart).Cast<object>().ToList();
                        break;

                    case ImportType.SupplierAccount:
                        retour.Result = ImportSupplierAccounts(baseCompta, requestId, logServerPart).Cast<object>().ToList();
                        break;

                    case ImportType.VATAccount:
                        retour.Result = ImportVATAccounts(baseCompta, requestId, logServerPart).Cast<object>().ToList();
                        break;

                    case ImportType.Journal:
                        retour.Result = ImportJournals(baseCompta, requestId, logServerPart).Cast<object>().ToList();
                        break;

                    case ImportType.AnalyticalPlan:
                        retour.Result = ImportAnalyticBreakdownModels(baseCompta, requestId, logServerPart).Cast<object>().ToList();
                        break;

                    case ImportType.AnalyticVentilateGrid:
                        retour.Result = ImportAVentilateGrids(baseCompta, requestId, logServerPart).Cast<object>().ToList();
                        break;

                    case ImportType.FinancialPeriod:
                        retour.Result = ImportFinancialPeriods(baseCompta, requestId, logServerPart).Cast<object>().ToList();
                        break;

                    case ImportType.FreeInformation:
                        retour.Result = ImportFreeInformation(baseCompta, requestId, logServerPart).Cast<object>().ToList();
                        break;
                }
            }
            catch (Exception e)
            {
                // Any exception while connecting, logging in or reading is logged with the request
                // id, copied into the response's Error text with the resource prefix, and added to
                // gatewayDetails in the error color; the method then returns the response instead
                // of throwing.
                LogManager.Error(logServerPart + string.Format("[{0}] - Failed to import {1}", requestId, requestBody.ImportType), typeof(SageOM), e);
                retour.Error = Resource.Gateway_ExecuteOperationError + e.Message;
                gatewayDetails.AddGatewayMessage(new GatewayMessage(requestId + " : " + retour.Error, GatewayConst.ErrColor));
            }
            finally
            {
                // Runs on success and failure alike, so the connection opened above is always
                // released.
                CloseConnection(baseCompta, requestId, logServerPart);
            }

            return retour;
        }

        /// <summary>
        /// Get all client accounts list
        /// </summary>
        /// <returns></returns>
        private static List<ClientAccount> ImportClientAccounts(IBSCPTAApplication3 baseCompta, string requestId, string logServerPart)
        {
            LogManager.Debug(logServerPart + string.Format("[{0}] - Start getting ClientAccountList", requestId), typeof(SageOM));
            var clientAccounts = new List<ClientAccount>();

            // Each client tiers is kept only when neither its own CT_Sommeil flag nor the
            // CG_Sommeil flag of its principal general account is set.
            foreach (IBOTiersPart3 client in baseCompta.FactoryClient.List)
            {
                if (!client.CT_Sommeil && !client.CompteGPrinc.CG_Sommeil)
                {
                    // The ClientAccount carries the principal general account number, the tiers
                    // label, the tiers number and its TauxEscompte rate.
                    clientAccounts.Add(new ClientAccount(client.CompteGPrinc.CG_Num, client.CT_Intitule, client.CT_Num, client.TauxEscompte));
                }
            }

            LogManager.Info(logServerPart + string.Format("[{0}] - End getting ClientAccountList - ClientAccounts_Count = {1}", requestId, clientAccounts.Count), typeof(SageOM));

            return clientAccounts;
        }

        /// <summary>
        /// Get all supplier accounts list
        /// </summary>
        /// <returns></returns>
        public static List<SupplierAccount> ImportSupplierAccounts(IBSCPTAApplication3 baseCompta, string requestId, string logServerPart)
        {
            LogManager.Debug(logServerPart + string.Format("[{0}] - Start getting SupplierAccounts", requestId), typeof(SageOM));
            var supplierAccounts = new List<SupplierAccount>();

            // Same filtering and mapping as for clients, applied to the supplier factory.
            foreach (IBOTiersPart3 supplier in baseCompta.FactoryFournisseur.List)
            {
                if (!supplier.CT_Sommeil && !supplier.CompteGPrinc.CG_Sommeil)
                {
                    supplierAccounts.Add(new SupplierAccount(supplier.CompteGPrinc.CG_Num, supplier.CT_Intitule, supplier.CT_Num, supplier.TauxEscompte));
                }
            }

            LogManager.Info(logServerPart + string.Format("[{0}] - End getting SupplierAccounts - SupplierAccounts_Count = {1}", requestId, supplierAccounts.Count), typeof(SageOM));

            return supplierAccounts;
        }

        /// <summary>
        /// Get all VAT accounts list
        /// </summary>
        /// <returns></returns>
        public static List<VATAccount> ImportVATAccounts(IBSCPTAApplication3 baseCompta, string requestId, string logServerPart)
        {
            LogManager.Debug(logServerPart + string.Format("[{0}] - Start getting VATAccounts", requestId), typeof(SageOM));

            var vatAccounts = new List<VATAccount>();

            // Only the CG_Sommeil flag of the tax's linked general account is tested; the tax
            // itself has no separate filter here.
            foreach (IBOTaxe3 vat in baseCompta.FactoryTaxe.List)
            {
                if (!vat.CompteG.CG_Sommeil)
                {
                    // Number, label and analytic flag come from the linked general account, while
                    // the rate comes from the tax record itself.
                    vatAccounts.Add(new VATAccount(vat.CompteG.CG_Num, vat.CompteG.CG_Intitule, vat.TA_Taux, vat.CompteG.CG_Analytique));
                }
            }

            LogManager.Info(logServerPart + string.Format("[{0}] - End getting VATAccounts - VATAccounts_Count = {1}", requestId, vatAccounts.Count), typeof(SageOM));

            return vatAccounts;
        }

        /// <summary>
        /// Get all journals list
        /// </summary>
        /// <returns></returns>
        public static List<Journal> ImportJournals(IBSCPTAApplication3 baseCompta, string idRequest, string logServerPart)
        {
            LogManager.Debug(logServerPart + string.Format("[{0}] - Start getting Journals", idRequest), typeof(SageOM));

            var journals = new List<Journal>();
            // Journals are filtered twice: JO_Sommeil journals are skipped, and only purchase and
            // sales journals are returned, so every other journal type is dropped.
            foreach (IBOJournal3 journal in baseCompta.FactoryJournal.List)
            {
                if (!journal.JO_Sommeil)
                {
                    if (journal.JO_Type == JournalType.JournalTypeAchat || journal.JO_Type == JournalType.JournalTypeVente)
                    {
                        // Only the two kept Sage journal types can reach this line, so the mapping
                        // is a simple purchase-or-sales choice.
                        var joType = journal.JO_Type == JournalType.JournalTypeAchat ? GatewayEnum.JournalType.PURCHASE : GatewayEnum.JournalType.SALES;
                        journals.Add(new Journal(journal.JO_Num, journal.JO_Intitule, joType));
                    }
                }
            }

            LogManager.Info(logServerPart + string.Format("[{0}] - End getting Journals - Journals_Count = {1} ", idRequest, journals.Count), typeof(SageOM));

            return journals;
        }

        /// <summary>
        /// Get all Analytic VentilateGrids list
        /// </summary>
        /// <returns></returns>
        public static List<AVentilateGrid> ImportAVentilateGrids(IBSCPTAApplication3 baseCompta, string requestId, string logServerPart)
        {
            LogManager.Debug(logServerPart + string.Format("[{0}] - Start getting AnalyticVentilateGrids", requestId), typeof(SageOM));

            var listAVentilateGrid = new List<AVentilateGrid>();
            foreach (IBOModeleGrille grid in baseCompta.FactoryModeleGrille.List)
            {
                // Only analytic grid models are read, and each of their lines becomes its own
                // AVentilateGrid row; a grid with three lines therefore yields three rows sharing
                // the grid's Intitule.
                if (grid.type == ModeleGrilleType.ModeleGrilleTypeAnalytique)
                {
                    foreach (IBOModeleGrilleLigne line in grid.FactoryModeleGrilleLigne.List)
                    {
                        AnalyticalTypeValue aTypeValue;
                        // Equilibrium lines map to REST, amount lines to UNIT and percent lines to
                        // PERCENT; any other repartition type also falls back to PERCENT.
                        switch (line.EG_TRepart)
                        {
                            case RepartitionType.RepartitionTypeEquilib:
                                aTypeValue = AnalyticalTypeValue.REST;
                                break;

                            case RepartitionType.RepartitionTypeMontant:
                                aTypeValue = AnalyticalTypeValue.UNIT;
                                break;

                            case RepartitionType.RepartitionTypePourcent:
                                aTypeValue = AnalyticalTypeValue.PERCENT;
                                break;

                            default:
                                aTypeValue = AnalyticalTypeValue.PERCENT;
                                break;
                        }

                        // The row takes its label from the section's analytic plan, its section
                        // number from CA_Num and passes the repartition value EG_VRepart through
                        // unchanged.
                        listAVentilateGrid.Add(new AVentilateGrid(grid.Intitule, line.CompteA.Analytique.A_Intitule, line.CompteA.CA_Num, aTypeValue, line.EG_VRepart));
                    }
                }
            }

            LogManager.Info(logServerPart + string.Format("[{0}] - End getting AnalyticVentilateGrids - AnalyticVentilateGrids_Count = {1}", requestId, listAVentilateGrid.Count), typeof(SageOM));

            return listAVentilateGrid;
        }

        /// <summary>
        /// Get all simple accounts list
        /// </summary>
        /// <returns></returns>
        private static List<SimpleAccount> ImportSimpleAccounts(IBSCPTAApplication3 baseCompta, string requestId, string logServerPart)
        {
            LogManager.Debug(logServerPart + string.Format("[{0}] - Start getting SimpleAccountList", requestId), typeof(SageOM));

            var simpleAccounts = new List<SimpleAccount>();
            foreach (IBOCompteG3 simpleAccount in baseCompta.FactoryCompteG.List)
            {
                // Only general accounts of type CompteGTypeDetail that are not marked CG_Sommeil
                // are returned; any other account type is left out.
                if (simpleAccount.CG_Type == CompteGType.CompteGTypeDetail && !simpleAccount.CG_Sommeil)
                {
                    simpleAccounts.Add(new SimpleAccount(simpleAccount.CG_Num, simpleAccount.CG_Intitule, simpleAccount.CG_Analytique));
                }
            }

            LogManager.Info(logServerPart + string.Format("[{0}] - End getting SimpleAccountList - SimpleAccounts_Count = {1}", requestId, simpleAccounts.Count), typeof(SageOM));

            return simpleAccounts;
        }

        /// <summary>
        /// Get all free information list
        /// </summary>
        /// <returns></returns>
        private static List<FreeInformation> ImportFreeInformation(IBSCPTAApplication3 baseCompta, string requestId, string logServerPart)
        {
            LogManager.Debug(logServerPart + string.Format("[{0}] - Start getting FreeInformation", requestId), typeof(SageOM));

            var infoLibreFields = new List<FreeInformation>();
            // Only string-typed (FieldTypeCStr) entry free-information fields are listed, the same
            // filter ProcessEncoder applies when it writes values, so every name returned here is
            // one an export can fill.
            foreach (IBIField field in baseCompta.FactoryEcriture.InfoLibreFields)
            {
                if (field.type.Equals(FieldType.FieldTypeCStr))
                {
                    infoLibreFields.Add(new FreeInformation { Name = field.Name });
                }
            }

            LogManager.Info(logServerPart + string.Format("[{0}] - End getting FreeInformation - FreeInformations_Count = {1}", requestId, infoLibreFields.Count), typeof(SageOM));

            return infoLibreFields;
        }

        /// <summary>
        /// Get all AnalyticBreakdownModels list
        /// </summary>
        /// <returns></returns>
        private static List<BasicPlan> ImportAnalyticBreakdownModels(IBSCPTAApplication3 baseCompta, string requestId, string logServerPart)
        {
            LogManager.Debug(logServerPart + string.Format("[{0}] - Start getting AnalyticBreakdownModel", requestId), typeof(SageOM));

            var listAnalyticBreakdown = new List<BasicPlan>();
            foreach (IBPAnalytique3 analyticalPlannedClass in baseCompta.FactoryAnalytique.List)
            {
                // Plans with an empty or null A_Intitule are skipped, since sections are grouped
                // and later looked up by that label.
                if (!string.IsNullOrEmpty(analyticalPlannedClass.A_Intitule))
                {
                    // The try is per plan: if querying one plan's sections throws, the error is
                    // logged and the next plan is still read, keeping any rows already added for
                    // the failing plan.
                    try
                    {
                        foreach (IBOCompteA3 plannedSection in baseCompta.FactoryCompteA.QueryPlanA(analyticalPlannedClass))
                        {
                            if (!plannedSection.CA_Sommeil && plannedSection.CA_Type == CompteAType.CompteATypeDetail)
                            {
                                // Only detail sections not marked CA_Sommeil are returned; the
                                // plan label fills both name arguments, and A_Obligatoire is
                                // passed as the text of its ToString value.
                                listAnalyticBreakdown.Add(new BasicPlan(analyticalPlannedClass.A_Intitule, analyticalPlannedClass.A_Intitule, plannedSection.CA_Num, plannedSection.CA_Intitule, analyticalPlannedClass.A_Obligatoire.ToString()));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogManager.Error($"Error importing analytic breakdown models for model {analyticalPlannedClass.A_Intitule}", typeof(SageOM), ex);
                    }
                }
            }

            LogManager.Info(logServerPart + string.Format("[{0}] - End getting AnalyticBreakdownModel - AnalyticBreakdowns_Count = {1}", requestId, listAnalyticBreakdown.Count), typeof(SageOM));

            return listAnalyticBreakdown;
        }

        /// <summary>
        /// Delegates directly to DoExport with the same arguments.
        /// </summary>
        public static SageExportResponseBody ProcessingSageExport(SageExportBody exportRequestBody, string idRequest, string logServerPart, GatewayDetails gatewayDetails)
        {
            return DoExport(exportRequestBody, idRequest, logServerPart, gatewayDetails);
        }

        /// <summary>
        /// Giving data to database (Account entries)
        /// </summary>
        /// <returns></returns>
        public static SageExportResponseBody DoExport(SageExportBody exportRequestBody, string requestId, string logServerPart, GatewayDetails gatewayDetails)
        {
            // The response body exists before anything can fail, so both the catch block and the
            // summary message always have a body to work with.
            var sageExportResponseBody = new SageExportResponseBody();
            var baseCompta = new BSCPTAApplication100c();

            try
            {
                baseCompta.CompanyServer = exportRequestBody.SageConfiguration.ServerName;
                baseCompta.CompanyDatabaseName = exportRequestBody.SageConfiguration.DatabaseName;

                if (!string.IsNullOrEmpty(exportRequestBody.SageConfiguration.JalratoCompanyName))
                {
                    baseCompta.CompanyName = exportRequestBody.SageConfiguration.JalratoCompanyName;
                }

                baseCompta.Loggable.UserName = exportRequestBody.SageConfiguration.Login;
                baseCompta.Loggable.UserPwd = exportRequestBody.SageConfiguration.Password;
                OpenConnection(baseCompta, requestId, logServerPart);
                // Failures of individual entries are caught inside ExportAccountEntry, so this
                // call normally completes and leaves one result per entry in the response.
                ExportAccountingEntries(exportRequestBody.AccountEntries, baseCompta, sageExportResponseBody, requestId);

                // The summary message is only added when the loop finished; if connecting throws,
                // the catch block adds an error message instead and no summary is produced.
                AddExportGatewayMessage(sageExportResponseBody, requestId, gatewayDetails); 
            }
            catch (Exception e)
            {
                LogManager.Error(logServerPart + string.Format("[{0}] - Export failed", requestId), typeof(SageOM), e);
                sageExportResponseBody.Error = Resource.Gateway_ExecuteOperationError + e.Message;
                gatewayDetails.AddGatewayMessage(new GatewayMessage(requestId + " : " + sageExportResponseBody.Error, GatewayConst.ErrColor));
            }
            finally
            {
                CloseConnection(baseCompta, requestId, logServerPart);
            }

            return sageExportResponseBody;
        }

        /// <summary>
        /// Builds a summary from the per-entry results and adds it to gatewayDetails. Results are
        /// counted by their ExportStatus text: with 5 results of which 1 failed, an error-colored
        /// message reports 5 total, 4 exported and 1 failed; with no failures, a success-colored
        /// message reports only the total and the exported count. Any exception while building the
        /// summary is only logged, so reporting cannot turn the export response into an error.
        /// </summary>
        private static void AddExportGatewayMessage(SageExportResponseBody sageExportResponseBody, string requestId, GatewayDetails gatewayDetails)
        {
            try
            {
                string exportResultMessage;
                // The total counts every result, while the two counts below only match the
                // Exported and ExportFailed status texts.
                var totalExportSize = sageExportResponseBody.Result.Count();

                var totalFailedExport = sageExportResponseBody.Result.Where(e => e.ExportStatus == GatewayEnum.ExportStatus.ExportFailed.ToString()).Count();
                var totalExported = sageExportResponseBody.Result.Where(e => e.ExportStatus == GatewayEnum.ExportStatus.Exported.ToString()).Count();

                if (totalFailedExport > 0)
                {
                    exportResultMessage = Resource.Gateway_MessageSageExport_Error
                        + string.Format(Resource.Gateway_MessageSageExport_TotalAccount, totalExportSize)
                        + string.Format(Resource.Gateway_MessageSageExport_ExportedAccount, totalExported)
                        + string.Format(Resource.Gateway_MessageSageExport_FailedAccount, totalFailedExport);

                    gatewayDetails.AddGatewayMessage(new GatewayMessage(requestId + " : " + exportResultMessage, GatewayConst.ErrColor));
                }
                else
                {
                    exportResultMessage = Resource.Gateway_MessageSageExport_Success
                        + string.Format(Resource.Gateway_MessageSageExport_TotalAccount, totalExportSize)
                        + string.Format(Resource.Gateway_MessageSageExport_ExportedAccount, totalExported);

                    gatewayDetails.AddGatewayMessage(new GatewayMessage(requestId + " : " + exportResultMessage, GatewayConst.SuccessColor));
                }

                LogManager.Info(string.Format("[{0}] - Export result details: {1}", requestId, exportResultMessage), typeof(SageOM));
            }
            catch (Exception ex)
            {
                LogManager.Error("", typeof(SageOM), ex);
            }
        }

        /// <summary>
        /// Entries are exported one after another in list order, and every call appends to the same
        /// response body.
        /// </summary>
        private static void ExportAccountingEntries(List<AccountEntry> accountEntries, BSCPTAApplication100c baseCompta, SageExportResponseBody sageExportResponseBody, string requestId)
        {
            LogManager.Debug(string.Format("[{0}] - Start export AccountingEntries", requestId), typeof(SageOM));
            foreach (var accountingEntry in accountEntries)
            {
                ExportAccountEntry(accountingEntry, baseCompta, sageExportResponseBody, requestId);
            }

            LogManager.Debug(string.Format("[{0}] - End export AccountingEntries", requestId), typeof(SageOM));
        }

        private static void ExportAccountEntry(AccountEntry pAccountEntry, BSCPTAApplication100c baseCompta, SageExportResponseBody sageExportResponseBody, string requestId)
        {
            // A failing entry is recorded as ExportFailed with its message, and the remaining entries
            // are still exported.
            try
            {
                LogManager.Debug(string.Format("[{0}] - Export Document {1}", requestId, pAccountEntry.Id), typeof(SageOM));
                ExportAccountEntryApply(pAccountEntry, baseCompta, requestId);
                // An entry is marked Exported only after ExportAccountEntryApply returns without
                // throwing, and it carries no message.
                sageExportResponseBody.Result.Add(new SageExportResult(pAccountEntry.Id, GatewayEnum.ExportStatus.Exported.ToString(), null));
                LogManager.Debug(string.Format("[{0}] - End export Document {1}", requestId, pAccountEntry.Id), typeof(SageOM));
            }
            catch (Exception e)
            {
                LogManager.Error(string.Format("[{0}] - Failed to export Account entry: ", requestId) + pAccountEntry.Id + " message: " + e.Message + " Trace: " + e.StackTrace, typeof(SageOM), e);
                // The exception message becomes the result message; for encoder failures it is the
                // text assembled in ExportAccountEntryApply, listing the encoder's errors.
                sageExportResponseBody.Result.Add(new SageExportResult(pAccountEntry.Id, GatewayEnum.ExportStatus.ExportFailed.ToString(), e.Message));
            }
        }

        /// <summary>
        /// Writes one AccountEntry. Order matters: the journal lookup throws when the code is
        /// unknown; the invoice number and reference are truncated to their maximum lengths; the
        /// invoice date is parsed before the piece number is generated from it; both currencies are
        /// resolved before the encoder is built. Each line is then added to the encoder, and the
        /// encoder is processed only if it reports CanProcess. Every failure reaches
        /// ExportAccountEntry as an exception, which marks the entry as failed.
        /// </summary>
        private static void ExportAccountEntryApply(AccountEntry accountEntry, BSCPTAApplication100c baseCompta, string requestId)
        {
            var ledger = GetLedgerFromCode(accountEntry.LedgerCode, baseCompta);

            var invoiceNumber = GetOmFieldValue(accountEntry.Information, SageConst.OmField_InvoiceNumber, requestId, SageConst.FieldInvoiceNumMaxLength);
            var reference = GetOmFieldValue(accountEntry.Information, SageConst.OmField_Reference, requestId, SageConst.FieldRefMaxLength);

            // Holds the general account and tiers of the most recent third-party line. It is
            // replaced by each third-party line and passed by value to general-account lines, so
            // general-account lines placed before the first third-party line get no counterpart,
            // and later ones get the latest third party.
            Tuple<IBOCompteG3, IBOTiers3> tiersContrepartie = null;

            // The parsed invoice date serves as the encoder date, as the input to
            // GeneratePieceNumber, and as the base for payment-condition due dates on third-party
            // lines.
            DateTime invoiceDate = GatewayUtility.ParseToDate(GetOmFieldValue(accountEntry.Information, SageConst.OmField_InvoiceDate, requestId), requestId, SageConst.OmField_InvoiceDate);

            //Generate piecenumber
            string pieceNumber = GeneratePieceNumber(ledger, accountEntry, invoiceDate, requestId);

            //Get Company Devise
            var companyDevise = GetCompanyDevise(baseCompta);

            //Get Invoice Devise
            var invoiceDevise = GetInvoiceDevise(GetOmFieldValue(accountEntry.Information, SageConst.OmField_Currency, requestId), baseCompta);

            //Build Encoder
            var encoder = BuildProcessEncoder(invoiceDevise, ledger, pieceNumber, invoiceNumber, invoiceDate, companyDevise, reference, baseCompta);

            // Picks the last line whose amount, converted to company currency, is positive;
            // because encoder.Devise must be set, this is null for an entry in company currency.
            // For USD lines of 100, 0 and 50, it is the 50 line. In AddAmountFromDevise that line
            // takes its company amount from the encoder's remaining balance instead of a
            // conversion.
            var lastLine = accountEntry.LineAccountEntries.LastOrDefault(l => l.Amount != null && encoder.Devise != null && companyDevise.Convert(encoder.Devise, l.Amount.Value) > 0);

            foreach (var lineAccountEntry in accountEntry.LineAccountEntries)
            {
                // A line with a GenericAccountNumber is a third-party line (AccountNumber names
                // the tiers, GenericAccountNumber its general account); any other line is posted
                // directly to the general account in AccountNumber.
                if (!string.IsNullOrEmpty(lineAccountEntry.GenericAccountNumber))
                {
                    //is a third part line
                    ExportAccountEntryThirdPartLine(encoder, accountEntry, lineAccountEntry, invoiceDate, companyDevise, lastLine == lineAccountEntry, baseCompta, ref tiersContrepartie, requestId);
                }
                else
                {
                    // tiersContrepartie is passed by value here, so general-account lines read the
                    // current counterpart but never change it.
                    ExportAccountEntryGenericLine(encoder, accountEntry, lineAccountEntry, companyDevise, lastLine == lineAccountEntry, baseCompta, tiersContrepartie, requestId);
                }
            }

            // Only encoder processing is inside this try; exceptions raised while building the
            // lines above reach ExportAccountEntry without being rewrapped.
            try
            {
                // When the encoder reports it cannot process, nothing is written, and its
                // collected errors become the exception message.
                if (encoder.CanProcess)
                {
                    ProcessEncoder(encoder, accountEntry, baseCompta, requestId);
                }
                else
                {
                    throw new OBSage100CException(GetErrorFromIpmEncoder(encoder, accountEntry, requestId));
                }
            }
            catch (Exception e)
            {
                // An OBSage100CException was either raised just above or already carries its
                // message, so it is rethrown without adding text.
                if(e is OBSage100CException)
                {
                    throw e;
                }

                // Any other exception is wrapped into an OBSage100CException whose message
                // combines the encoder's errors, the exception's own message and, when present,
                // its inner exception's message.
                string encoderMessage = GetErrorFromIpmEncoder(encoder, accountEntry, requestId);
                if(!string.IsNullOrEmpty(encoderMessage))
                {
                    // A newline separates the encoder errors from the appended text only when
                    // there are encoder errors.
                    encoderMessage += "\n";
                }

                LogManager.Error(string.Format("[{0}] - Export Document {1} not Exported unhandle IPMEncoder Error : \n", requestId, accountEntry.Id) + e.Message + "\n" + e.StackTrace, typeof(SageOM), e);
                encoderMessage = encoderMessage + "Critical error : " + e.Message;
                if(e.InnerException != null)
                {
                    LogManager.Error(string.Format("[{0}] - Export Document {1} not Exported unhandle IPMEncoder Error inner exception : \n", requestId, accountEntry.Id) + e.InnerException.Message + "\n" + e.InnerException.StackTrace, typeof(SageOM), e);
                    encoderMessage = encoderMessage + "Critical inner error : " + e.InnerException.Message;
                }

                throw new OBSage100CException(encoderMessage);
            }
        }

        /// <summary>
        /// Process writes the encoder's entries, and each resulting entry from ListEcrituresOut is
        /// then enriched and written again. The zero-based counter i is mapped back to the source
        /// line through GetLineFromGeneratedLineNumber, which depends on NBGeneratedOMLines having
        /// been incremented once per written line. The mapping therefore assumes ListEcrituresOut
        /// yields the entries in the same order and number as they were written.
        /// </summary>
        private static void ProcessEncoder(IPMEncoder pEncoder, AccountEntry pAccountEntry, BSCPTAApplication100c baseCompta, string requestId)
        {
            LogManager.Debug(string.Format("[{0}] - Start ProcessEncoder AccountEntryId  {1}", requestId, pAccountEntry.Id), typeof(SageOM));

            pEncoder.Process();

            int i = 0;
            foreach (IBOEcriture3 oEcriture in pEncoder.ListEcrituresOut)
            {
                // The media value is read from the entry-level information, so every generated
                // entry gets its own media record pointing to the same file.
                var media = GetOmFieldValue(pAccountEntry.Information, SageConst.OmField_Media, requestId);
                if (!string.IsNullOrEmpty(media))
                {
                    LogManager.Debug(string.Format("[{0}] - ProcessEncoder Document {1} line {2} add media= {3}", requestId, pAccountEntry.Id, i + 1, media), typeof(SageOM));
                    IBOEcritureMedia attach = (IBOEcritureMedia)oEcriture.FactoryEcritureMedia.Create();
                    attach.ME_Fichier = media;
                    // Each media record is tagged with this fixed origin text.
                    attach.ME_Origine = "com.syvirio.scan";
                    attach.Write();
                }

                var line = pAccountEntry.GetLineFromGeneratedLineNumber(i);
                // Free-information values are taken from the source line's information, using each
                // database field name as the key; only string-typed fields are considered and
                // empty values are skipped.
                foreach (IBIField infoLibreField in baseCompta.FactoryEcriture.InfoLibreFields)
                {
                    var fieldType = infoLibreField.type;
                    if (fieldType.Equals(FieldType.FieldTypeCStr))
                    {
                        var lineFieldValue = GetOmFieldValue(line.Information, infoLibreField.Name, requestId);
                        if (!string.IsNullOrEmpty(lineFieldValue))
                        {

                            LogManager.Debug(string.Format("[{0}] - ProcessEncoder Document {1} line {2} add info lib : {3} = {4}", requestId, pAccountEntry.Id, i + 1, infoLibreField.Name, lineFieldValue), typeof(SageOM));
                            oEcriture.InfoLibre[infoLibreField.Name] = lineFieldValue;
                        }
                    }
                }

                var regularizationBeginDate = GetOmFieldValue(line.Information, SageConst.OmField_Regularization_StartDate, requestId);
                var regularizationEndDate = GetOmFieldValue(line.Information, SageConst.OmField_Regularization_EndDate, requestId);

                // Both regularization dates must be present; a single date on its own is ignored.
                if (!string.IsNullOrEmpty(regularizationBeginDate) && !string.IsNullOrEmpty(regularizationEndDate))
                {
                    oEcriture.RegistreRevision.DateDebut = GatewayUtility.ParseToDate(regularizationBeginDate, requestId, SageConst.OmField_Regularization_StartDate);
                    LogManager.Info(string.Format("[{0}] - ProcessEncoder AccountEntryId {1} line {2} - DateDebut = {3}", requestId, pAccountEntry.Id, i + 1, oEcriture.RegistreRevision.DateDebut), typeof(SageOM));

                    oEcriture.RegistreRevision.DateFin = GatewayUtility.ParseToDate(regularizationEndDate, requestId, SageConst.OmField_Regularization_EndDate);
                    LogManager.Info(string.Format("[{0}] - ProcessEncoder AccountEntryId {1} line {2} - DateFin = {3}", requestId, pAccountEntry.Id, i + 1, oEcriture.RegistreRevision.DateFin), typeof(SageOM));
                }

                // The entry is written once after media, free information and dates have been set;
                // i is incremented afterwards, which is why the logs show i + 1.
                oEcriture.Write();
                i++;
            }

            LogManager.Debug(string.Format("[{0}] - End ProcessEncoder AccountEntryId  {1}", requestId, pAccountEntry.Id), typeof(SageOM));
        }

        /// <summary>
        /// Formats every encoder error as one line of the form "code (index): text", so two errors
        /// produce two lines. A null encoder returns null; otherwise the text, possibly empty, is
        /// logged as the reason the entry was not exported and then returned.
        /// </summary>
        private static string GetErrorFromIpmEncoder(IPMEncoder pEncoder, AccountEntry pAccountEntry, string requestId)
        {
            if (pEncoder == null)
            {
                return null;
            }
            var builder = new StringBuilder();

            foreach (IFailInfo failInfo in pEncoder.Errors)
            {
                builder.Append(failInfo.ErrorCode + " (" + failInfo.Indice + "): " + failInfo.Text + "\n");
            }

            var message = builder.ToString();
            LogManager.Error(string.Format("[{0}] - Export Document {1} not Exported cause : {2}", requestId, pAccountEntry.Id, message), typeof(SageOM));
            return message;
        }

        /// <summary>
        /// Get Journal off sage data base
        /// </summary>
        /// <param name="pCode">Journal number like '0'</param>
        /// <returns></returns>
        private static IBOJournal3 GetLedgerFromCode(string pCode, IBSCPTAApplication3 baseCompta)
        {
            try
            {
                // Any exception from ReadNumero is wrapped into an OBSageObjectNotFoundException
                // naming the Ledger and the requested code, which makes the whole entry fail.
                return baseCompta.FactoryJournal.ReadNumero(pCode);
            }
            catch (Exception e)
            {
                throw new OBSageObjectNotFoundException(string.Format("Journal non trouvé ( {0} )", pCode), "Ledger", pCode, e);
            }
        }

        private static IPMEncoder BuildProcessEncoder(IBPDevise2 pInvoiceDevise, IBOJournal3 ledger, string pieceNumber, string pInvoiceNumber, DateTime invoiceDate, IBPDevise2 companyDevise, string pReference, IBSCPTAApplication3 baseCompta)
        {

            //Create Encoder to process
            IPMEncoder encoder = baseCompta.CreateProcess_Encoder();

            // The encoder is dated with the invoice date, and both analytic generation and
            // multiple due dates are set explicitly rather than left to their defaults.
            encoder.Date = invoiceDate;
            encoder.Journal = ledger;
            encoder.bAnalytiqueAuto = true;
            encoder.bMultiEcheanceAuto = false;

            // The invoice currency is set only when it was found and differs from the company
            // currency; otherwise encoder.Devise stays unset, which the lastLine selection and
            // DeviseShouldBeConvert rely on to detect a company-currency entry.
            if (pInvoiceDevise != null && companyDevise != null && companyDevise != pInvoiceDevise)
            {
                encoder.Devise = pInvoiceDevise;
            }

            // A whitespace-only invoice number is not assigned, while the reference and piece
            // number below are only skipped when null or empty.
            if (!string.IsNullOrWhiteSpace(pInvoiceNumber))
            {
                encoder.EC_RefPiece = pInvoiceNumber;
            }

            if (!string.IsNullOrEmpty(pReference))
            {
                encoder.EC_Reference = pReference;
            }

            if (!string.IsNullOrEmpty(pieceNumber))
            {
                encoder.EC_Piece = pieceNumber;
            }

            return encoder;
        }

        /// <summary>
        /// Scans the currency list for an exact, case-sensitive match on D_CodeISO; a null or empty
        /// code, or no match, returns null, which BuildProcessEncoder treats as company currency.
        /// </summary>
        private static IBPDevise2 GetInvoiceDevise(string pInvoiceDevise, IBSCPTAApplication3 baseCompta)
        {
            if (!string.IsNullOrEmpty(pInvoiceDevise))
            {
                foreach (IBPDevise2 devise in baseCompta.FactoryDevise.List)
                {
                    if (devise.D_CodeISO.Equals(pInvoiceDevise))
                    {
                        return devise;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the DeviseCompte of the first dossier the list yields, or null when the list is
        /// empty.
        /// </summary>
        private static IBPDevise2 GetCompanyDevise(IBSCPTAApplication3 baseCompta)
        {
            foreach (IBPDossier2 companyDatabase in baseCompta.FactoryDossier.List)
            {
                return companyDatabase.DeviseCompte;
            }

            return null;
        }

        /// <summary>
        /// Returns the value of the first Information whose Key matches exactly, or null when there
        /// is none. A maxLength of -1 means no limit; otherwise a longer value is cut to its first
        /// maxLength characters, so with a limit of 5, "ABCDEFG" becomes "ABCDE". A null value is
        /// never truncated because of the null-conditional length test.
        /// </summary>
        private static string GetOmFieldValue(Information[] informations, string fieldKey, string requestId, int maxLength = -1)
        {
            string value = null;
            var information = informations.Where(i => i.Key == fieldKey)
                .FirstOrDefault();

            if (information != null)
            {
                value = information.Value;
                if (maxLength != -1 && value?.Length > maxLength)
                {
                    value = value.Substring(0, maxLength);
                    LogManager.Debug(string.Format("[{0}] - Document value {1} => Original value : {2} FinalValue : {3}", requestId, fieldKey, information.Value, value), typeof(SageOM));
                }
                else
                {
                    LogManager.Debug(string.Format("[{0}] - Document value {1} => Value : {2}", requestId, fieldKey, value), typeof(SageOM));
                }
            }
            else
            {
                LogManager.Debug(string.Format("[{0}] - {1} not found in informations", requestId, fieldKey), typeof(SageOM));
            }

            return value;
        }

        /// <summary>
        /// Resolves or creates the tiers, reads its general account and records both as the
        /// counterpart for later lines. If the tiers has payment conditions, the line amount is
        /// split into one encoder line per condition; otherwise a single encoder line uses the pay
        /// mode from GetPayMode and the entry-level due date.
        /// </summary>
        private static void ExportAccountEntryThirdPartLine(IPMEncoder encoder, AccountEntry pEntry, LineAccountEntry pLine, DateTime pInvoiceDate, IBPDevise2 companyDevise, bool isLastLine, IBSCPTAApplication3 baseCompta, ref Tuple<IBOCompteG3, IBOTiers3> tiersContrepartie, string requestId)
        {
            LogManager.Info(string.Format("[{0}] - Export Document {1} create thirdPart Line label : {2} account : {3} ( {4} ) amount : {5}", requestId, pEntry.Id, pLine.LabelLine, pLine.AccountNumber, pLine.GenericAccountNumber, pLine.Amount), typeof(SageOM));

            //account
            IBOTiers3 oTiers = GetOrCreateThirdPart(pLine, baseCompta, requestId);

            IBOCompteG3 oAccount = GetAccountFromNumber(pLine.GenericAccountNumber, baseCompta);
            tiersContrepartie = new Tuple<IBOCompteG3, IBOTiers3>(oAccount, oTiers);

            if (oTiers.FactoryTiersReglement.List.Count > 0)
            {
                // rest is what remains to allocate. For 1000 with conditions of 30 percent, a
                // fixed 500 and an equilibrium part, the parts are 300, 500 and 200, leaving rest
                // at 700, 200 and 0. Percent parts are always computed on the full amount, not on
                // rest.
                double rest = pLine.Amount.Value;

                foreach (IBOTiersReglement3 oTiersReglement in oTiers.FactoryTiersReglement.List)
                {
                    IBOEcriture3 oEcritureIn = (IBOEcriture3)encoder.FactoryEcritureIn.Create();
                    oEcritureIn.Tiers = oTiers;
                    oEcritureIn.CompteG = oAccount;

                    switch (oTiersReglement.TRepart)
                    {
                        case ReglementRepartitionType.ReglementRepartitionTypePourcent:
                            oEcritureIn.EC_Montant = pLine.Amount.Value * oTiersReglement.VRepart / 100;
                            break;

                        case ReglementRepartitionType.ReglementRepartitionTypeMontant:
                            // A fixed-amount condition is capped at what remains: a fixed 1200 on
                            // a 1000 line gives 1000.
                            if (rest >= oTiersReglement.VRepart)
                            {
                                oEcritureIn.EC_Montant = oTiersReglement.VRepart;
                            }
                            else
                            {
                                oEcritureIn.EC_Montant = rest;
                            }

                            break;

                        default:
                            oEcritureIn.EC_Montant = rest;
                            break;
                    }

                    // rest is reduced before the zero test, so a skipped zero part changes
                    // nothing.
                    rest -= oEcritureIn.EC_Montant;

                    // Parts that come out approximately zero, such as an equilibrium part after
                    // everything is already allocated, are skipped and produce no encoder line.
                    if (!oEcritureIn.EC_Montant.IsApproximately(0))
                    {
                        oEcritureIn.Reglement = oTiersReglement.Reglement;
                        // The part takes the condition's payment mode and a due date that the
                        // condition computes from the invoice date.
                        oEcritureIn.EC_Echeance = oTiersReglement.Echeance(pInvoiceDate);

                        // A split part counts as the last line only when rest has reached zero and
                        // the source line is the entry's lastLine, so at most its final non-zero
                        // part takes the encoder's remaining balance.
                        ExportAccountEntryLine(encoder, oEcritureIn, pEntry, pLine, companyDevise, MathUtils.IsFloatingValuesEqualZero(rest) && isLastLine, baseCompta, tiersContrepartie, requestId);

                        LogManager.Info(string.Format("[{0}] - Export Document {1} create thirdPart Line label (reglement part) : {2} account : {3} ( {4} ) amount : {5} Created ( {6} )", requestId, pEntry.Id, pLine.LabelLine, pLine.AccountNumber, pLine.GenericAccountNumber, oEcritureIn.EC_Montant, oEcritureIn.OID.GetHashCode()), typeof(SageOM));
                    }
                    else
                    {
                        LogManager.Warn(string.Format("[{0}] - Export Document {1} create thirdPart Line label (reglement part) : {2} account : {3} ( {4} ) amount : {5} Skipped (Amount == 0)", requestId, pEntry.Id, pLine.LabelLine, pLine.AccountNumber, pLine.GenericAccountNumber, oEcritureIn.EC_Montant), typeof(SageOM));
                    }
                }
            }
            else
            {
                // Without payment conditions, a zero amount produces no encoder line; a null
                // Amount throws from Value, which fails the whole entry.
                if (!pLine.Amount.Value.IsApproximately(0))
                {
                    IBOEcriture3 oEcritureIn = (IBOEcriture3)encoder.FactoryEcritureIn.Create();
                    oEcritureIn.EC_Montant = pLine.Amount.Value;
                    oEcritureIn.Tiers = oTiers;
                    oEcritureIn.CompteG = oAccount;
                    oEcritureIn.Reglement = GetPayMode(pLine, baseCompta, requestId);
                    // The due date comes from the entry-level DueDate field, so every third-party
                    // line without conditions gets the same due date.
                    oEcritureIn.EC_Echeance = GatewayUtility.ParseToDate(GetOmFieldValue(pEntry.Information, SageConst.OmField_DueDate, requestId), requestId, SageConst.OmField_DueDate);

                    ExportAccountEntryLine(encoder, oEcritureIn, pEntry, pLine, companyDevise, isLastLine, baseCompta, tiersContrepartie, requestId);

                    LogManager.Info(string.Format("[{0}] - Export Document {1} create thirdPart Line label : {2} account : {3} ( {4} ) amount : {5} Created ( {6} )", requestId, pEntry.Id, pLine.LabelLine, pLine.AccountNumber, pLine.GenericAccountNumber, oEcritureIn.EC_Montant, oEcritureIn.OID.GetHashCode()), typeof(SageOM));
                }
                else
                {
                    LogManager.Warn(string.Format("[{0}] - Export Document {1} create thirdPart Line label : {2} account : {3} ( {4} ) amount : {5} Skipped (Amount == 0)", requestId, pEntry.Id, pLine.LabelLine, pLine.AccountNumber, pLine.GenericAccountNumber, pLine.Amount.Value), typeof(SageOM));
                }
            }
        }

        /// <summary>
        /// Existence is checked by AccountNumber among all tiers, and a missing one is created
        /// according to the line's AccountType before being read back. If that creation does not
        /// produce a tiers, for example for a simple or VAT account type, the read fails with
        /// OBSageObjectNotFoundException.
        /// </summary>
        private static IBOTiers3 GetOrCreateThirdPart(LineAccountEntry personalAccountLine, IBSCPTAApplication3 baseCompta, string requestId)
        {
            if (!baseCompta.FactoryTiers.ExistNumero(personalAccountLine.AccountNumber))
            {
                CreateAccount(personalAccountLine, baseCompta, requestId);
            }

            return GetTiersFromPersonalAccountNumber(personalAccountLine.AccountNumber, baseCompta);
        }

        /// <summary>
        /// Dispatches on AccountType to the matching creator; any other type creates nothing and
        /// returns null.
        /// </summary>
        private static IBIObjectID CreateAccount(LineAccountEntry lineAccountEntry, IBSCPTAApplication3 baseCompta, string requestId)
        {
            if (lineAccountEntry.AccountType == AccountType.SimpleAccount)
            {
                return CreateSimpleAccount(lineAccountEntry, baseCompta, requestId);
            }

            if (lineAccountEntry.AccountType == AccountType.SupplierAccount)
            {
                return CreateSupplierAccount(lineAccountEntry, baseCompta, requestId);
            }

            if (lineAccountEntry.AccountType == AccountType.ClientAccount)
            {
                return CreateClientAccount(lineAccountEntry, baseCompta, requestId);
            }

            if (lineAccountEntry.AccountType == AccountType.VATAccount)
            {
                return CreateVATAccount(lineAccountEntry, baseCompta, requestId);
            }

            return null;
        }

        /// <summary>
        /// Creates the general account first when it does not exist, using the line's number and
        /// label, and then writes a tax that points to it with the line's VAT rate, the line label
        /// and a generated code.
        /// </summary>
        private static IBIObjectID CreateVATAccount(LineAccountEntry line, IBSCPTAApplication3 baseCompta, string requestId)
        {
            LogManager.Info(string.Format("[{0}] - Create VAT account {1}", requestId, line.AccountNumber), typeof(SageOM));
            IBOTaxe3 oVAT = (IBOTaxe3)baseCompta.FactoryTaxe.Create();
            if (!baseCompta.FactoryCompteG.ExistNumero(line.AccountNumber))
            {
                CreateSimpleAccount(line, baseCompta, requestId);
            }

            oVAT.CompteG = GetAccountFromNumber(line.AccountNumber, baseCompta);
            oVAT.TA_Taux = line.AccountVATRate;
            oVAT.TA_Intitule = line.LabelLine;
            oVAT.TA_Code = GenerateVATCode(line.AccountNumber, baseCompta);
            LogManager.Info(string.Format("[{0}] - Create VAT account {1} Generated VAT Code : {2}", requestId, line.AccountNumber, oVAT.TA_Code), typeof(SageOM));
            oVAT.Write();
            LogManager.Info(string.Format("[{0}] - Create VAT account {1} Created ( {2} )", requestId, line.AccountNumber, oVAT.OID.GetHashCode()), typeof(SageOM));
            return oVAT.OID;
        }

        /// <summary>
        /// Tries the account number, then the number with "_1" up to "_998", keeping at most the
        /// last VatCodeMaxLength characters of each, and returns the first code not already in use.
        /// With a limit of 5, account 44566000 gives 66000, then 44566000_1 gives 000_1. If all 999
        /// candidates are taken, it returns an empty string.
        /// </summary>
        private static string GenerateVATCode(string accountNumber, IBSCPTAApplication3 baseCompta)
        {
            int i = 0;
            var baseAccountNumber = accountNumber;
            while (i < 999)
            {
                if (i > 0)
                {
                    accountNumber = baseAccountNumber + "_" + i;
                }

                // length is the smaller of the string length and the limit, and start is clamped
                // at 0, so a string shorter than the limit is used whole and a longer one keeps
                // its tail, which preserves the numeric suffix.
                int length = accountNumber.Length < SageConst.VatCodeMaxLength ? accountNumber.Length : SageConst.VatCodeMaxLength;
                int start = accountNumber.Length - SageConst.VatCodeMaxLength;
                if (start < 0)
                {
                    start = 0;
                }

                var codeTVA = accountNumber.Substring(start, length);
                if (!CheckIfVATCodeExist(codeTVA, baseCompta))
                {
                    return codeTVA;
                }

                i++;
            }

            return "";
        }

        private static bool CheckIfVATCodeExist(string codeTVA, IBSCPTAApplication3 baseCompta)
        {
            return baseCompta.FactoryTaxe.ExistCode(codeTVA);
        }

        /// <summary>
        /// Only the account number and label are set before Write; every other field keeps the new
        /// object's own defaults.
        /// </summary>
        private static IBIObjectID CreateSimpleAccount(LineAccountEntry line, IBSCPTAApplication3 baseCompta, string requestId)
        {
            LogManager.Info(string.Format("[{0}] - Create simple account {1}", requestId, line.AccountNumber), typeof(SageOM));

            IBOCompteG3 oAccount = (IBOCompteG3)baseCompta.FactoryCompteG.Create();
            oAccount.CG_Num = line.AccountNumber;
            oAccount.CG_Intitule = line.LabelLine;
            oAccount.Write();
            LogManager.Info(string.Format("[{0}] - Create simple account {1} Created ( {2} )", requestId, line.AccountNumber, oAccount.OID.GetHashCode()), typeof(SageOM));
            return oAccount.OID;
        }

        private static IBIObjectID CreateClientAccount(LineAccountEntry line, IBSCPTAApplication3 baseCompta, string requestId)
        {
            LogManager.Info(string.Format("[{0}] - Create client account {1}", requestId, line.AccountNumber), typeof(SageOM));
            // SetDefault runs before the explicit fields are assigned so they are not overwritten;
            // the principal account is read from GenericAccountNumber and must already exist,
            // otherwise OBSageObjectNotFoundException is thrown and nothing is written.
            IBOClient3 oClient = (IBOClient3)baseCompta.FactoryClient.Create();
            oClient.SetDefault();
            oClient.CompteGPrinc = GetAccountFromNumber(line.GenericAccountNumber, baseCompta);
            oClient.CT_Intitule = line.LabelLine;
            oClient.CT_Num = line.AccountNumber;
            oClient.WriteDefault();
            LogManager.Info(string.Format("[{0}] - Create client account {1} Created (", requestId, line.AccountNumber) + oClient.OID.GetHashCode() + ")", typeof(SageOM));
            return oClient.OID;
        }

        private static IBIObjectID CreateSupplierAccount(LineAccountEntry line, IBSCPTAApplication3 baseCompta, string requestId)
        {
            LogManager.Info(string.Format("[{0}] - Create supplier account {1}", requestId, line.AccountNumber), typeof(SageOM));
            // Same sequence as for clients, applied to the supplier factory.
            IBOFournisseur3 oSupplier = (IBOFournisseur3)baseCompta.FactoryFournisseur.Create();
            oSupplier.SetDefault();
            oSupplier.CompteGPrinc = GetAccountFromNumber(line.GenericAccountNumber, baseCompta);
            oSupplier.CT_Intitule = line.LabelLine;
            oSupplier.CT_Num = line.AccountNumber;
            oSupplier.WriteDefault();
            LogManager.Info(string.Format("[{0}] - Create supplier account {1} Created (", requestId, line.AccountNumber) + oSupplier.OID.GetHashCode() + ")", typeof(SageOM));
            return oSupplier.OID;
        }

        private static IBOTiers3 GetTiersFromPersonalAccountNumber(string pAccountNumber, IBSCPTAApplication3 baseCompta)
        {
            try
            {
                // Any exception from ReadNumero is wrapped into an OBSageObjectNotFoundException
                // for the Tiers and the requested number.
                return baseCompta.FactoryTiers.ReadNumero(pAccountNumber);
            }
            catch (Exception e)
            {
                throw new OBSageObjectNotFoundException(string.Format("Tiers ( {0} ) non trouvé", pAccountNumber), "Tiers", pAccountNumber, e);
            }
        }

        private static IBOCompteG3 GetAccountFromNumber(string pAccountNumber, IBSCPTAApplication3 baseCompta)
        {
            try
            {
                // Any exception from ReadNumero is wrapped into an OBSageObjectNotFoundException
                // for the CompteG and the requested number.
                return baseCompta.FactoryCompteG.ReadNumero(pAccountNumber);
            }
            catch (Exception e)
            {
                throw new OBSageObjectNotFoundException(string.Format("Compte général ( {0} ) non trouvé", pAccountNumber), "CompteG", pAccountNumber, e);
            }
        }

        /// <summary>
        /// Finishes any encoder line, whether third-party or general-account. Every Meaning other
        /// than CREDIT is posted as a debit; the reference is truncated like the header's; the
        /// entry date is converted from the entry's CreationDate timestamp; the amount is moved
        /// into company currency when needed; then counterpart and tax are applied before
        /// SetDefault and Write. Analytics are added only after the entry is written.
        /// </summary>
        private static void ExportAccountEntryLine(IPMEncoder encoder, IBOEcriture3 ecriture, AccountEntry pEntry, LineAccountEntry pLine, IBPDevise2 companyDevise, bool isLastLine, IBSCPTAApplication3 baseCompta, Tuple<IBOCompteG3, IBOTiers3> tiersContrepartie, string requestId)
        {
            if (pLine.Meaning == Meaning.CREDIT)
            {
                ecriture.EC_Sens = EcritureSensType.EcritureSensTypeCredit;
            }
            else
            {
                ecriture.EC_Sens = EcritureSensType.EcritureSensTypeDebit;
            }

            var reference = GetOmFieldValue(pEntry.Information, SageConst.OmField_Reference, requestId, SageConst.FieldRefMaxLength);
            if (!string.IsNullOrEmpty(reference))
            {
                ecriture.EC_Reference = reference;
            }

            ecriture.DateSaisie = GatewayUtility.UnixTimeStampToDateTimeTooLong(pEntry.CreationDate);
            ecriture.EC_Intitule = pLine.LabelLine;

            AddAmountFromDevise(encoder, ecriture, pEntry, pLine, companyDevise, isLastLine, baseCompta, requestId);

            // The counterpart is applied only when both its account and its tiers are known; on
            // third-party lines it is that line's own tiers and account.
            if (tiersContrepartie != null && tiersContrepartie.Item1 != null && tiersContrepartie.Item2 != null)
            {
                ecriture.TiersContrepartie = tiersContrepartie.Item2;
                ecriture.CompteGContrepartie = tiersContrepartie.Item1;
            }

            AddCodeTaxe(ecriture, pLine, baseCompta, requestId);
            // SetDefault comes after the explicit assignments and just before Write.
            ecriture.SetDefault();
            ecriture.Write();
            // This counter drives GetLineFromGeneratedLineNumber in ProcessEncoder, so it must be
            // incremented once for each written line.
            pLine.NBGeneratedOMLines++;

            // The analytic breakdown is built only after Write, and CreateAnalytical first removes
            // any analytic lines already on the entry for each plan it fills.
            if (pLine.AnalyticalBreakdown != null)
            {
                CreateAnalytical(encoder, pLine.AnalyticalBreakdown, ecriture, companyDevise, baseCompta, requestId);
            }
        }

        /// <summary>
        /// Applies only when the encoder uses a foreign currency. The foreign amount already in
        /// EC_Montant moves to EC_Devise, and EC_Montant becomes the company-currency amount: the
        /// converted value for ordinary lines, or the absolute remaining encoder balance for the
        /// last line. For a USD line of 100 with a EUR company, EC_Devise is 100 and EC_Montant is
        /// Convert(USD, 100); if the balance stands at -92.34, the last line gets 92.34.
        /// </summary>
        private static void AddAmountFromDevise(IPMEncoder encoder, IBOEcriture3 ecriture, AccountEntry pEntry, LineAccountEntry pLine, IBPDevise2 companyDevise, bool isLastLine, IBSCPTAApplication3 baseCompta, string requestId)
        {
            if (DeviseShouldBeConvert(encoder, companyDevise))
            {
                ecriture.EC_Devise = ecriture.EC_Montant;

                if (isLastLine)
                {
                    ecriture.EC_Montant = Math.Abs(encoder.Solde);
                }
                else
                {
                    ecriture.EC_Montant = companyDevise.Convert(encoder.Devise, ecriture.EC_Devise);
                }
                LogManager.Debug(string.Format("[{0}] - Export Document {1} create generic Line label : {2} account : {3} ecriture.EC_Montant : {4} ecriture.EC_Devise : {5} find devise : {6} company devise : {7}", requestId, pEntry.Id, pLine.LabelLine, pLine.AccountNumber, ecriture.EC_Montant, ecriture.EC_Devise, encoder.Devise.D_CodeISO, companyDevise.D_CodeISO), typeof(SageOM));
            }
        }

        /// <summary>
        /// True only when both currencies exist and differ; because the encoder's currency is set
        /// only when it differs, this is true exactly when a foreign invoice currency was found.
        /// </summary>
        private static bool DeviseShouldBeConvert(IPMEncoder encoder, IBPDevise2 companyDevise)
        {
            return companyDevise != null && encoder.Devise != null && encoder.Devise != companyDevise;
        }

        /// <summary>
        /// Reads the Taxe field of the line. If it equals DirectLinkAccountTaxe, the first tax
        /// whose general account matches the line's AccountNumber, or its
        /// VatAccountNumberAssociated, is used; otherwise the first tax whose TA_Code equals the
        /// field value is used. With no field value or no match, the entry's Taxe is left unset.
        /// </summary>
        private static void AddCodeTaxe(IBOEcriture3 ecriture, LineAccountEntry pLine, IBSCPTAApplication3 baseCompta, string requestId)
        {
            var taxFieldValue = GetOmFieldValue(pLine.Information, SageConst.OmField_Taxe, requestId);
            if (!string.IsNullOrEmpty(taxFieldValue))
            {
                foreach (IBOTaxe3 taxe in baseCompta.FactoryTaxe.List)
                {
                    if (taxFieldValue == SageConst.DirectLinkAccountTaxe)
                    {
                        if (pLine.AccountNumber.Equals(taxe.CompteG.CG_Num) || (!string.IsNullOrEmpty(pLine.VatAccountNumberAssociated) && pLine.VatAccountNumberAssociated.Equals(taxe.CompteG.CG_Num)))
                        {
                            ecriture.Taxe = taxe;
                            return;
                        }
                    }
                    else
                    {
                        if (taxe.TA_Code == taxFieldValue)
                        {
                            ecriture.Taxe = taxe;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies only to breakdowns of type VentilatedByPlan. For each plan that has lines, the
        /// existing analytic lines for that plan are removed from the entry, then new ones are
        /// created. Every line except the last gets its AllocatedAmount, converted when in foreign
        /// currency, and the last gets what remains of EC_Montant, so for 1000 with lines of 300,
        /// 200 and 500 the last receives 1000 - 500.
        /// </summary>
        private static void CreateAnalytical(IPMEncoder encoder, AnalyticalBreakdown pAnalyticalBreakdown, IBOEcriture3 pEcriture, IBPDevise2 companyDevise, IBSCPTAApplication3 baseCompta, string requestId)
        {
            if (pAnalyticalBreakdown.Type == SageConst.VentilatedByPlan)
            {
                foreach (VentilatedPlan ventilatedPlan in pAnalyticalBreakdown.VentilatedPlans)
                {
                    if (ventilatedPlan.Lines != null && ventilatedPlan.Lines.Count > 0)
                    {
                        foreach (SingleVentilatedLine ventilatedLine in ventilatedPlan.Lines)
                        {
                            foreach (IBOEcritureA3 analyticLine in pEcriture.FactoryEcritureA.List)
                            {
                                if (analyticLine.CompteA.Analytique.A_Intitule == ventilatedPlan.Plan?.Name)
                                {
                                    analyticLine.Remove();
                                }
                            }
                        }

                        // The remainder starts from the entry's EC_Montant, which
                        // AddAmountFromDevise has already put into company currency.
                        var restValue = pEcriture.EC_Montant;

                        // The last line is identified by reference, so only that object receives
                        // the remainder; a last line whose AllocatedAmount is approximately zero
                        // is skipped and then no line takes the remainder.
                        var lastVentilatedLine = ventilatedPlan.Lines.Last();
                        foreach (SingleVentilatedLine line in ventilatedPlan.Lines)
                        {
                            // A plan without a Plan object throws only when it has lines, which
                            // fails the whole entry; the removal loop above tolerates it through
                            // the null-conditional access.
                            if (ventilatedPlan.Plan == null)
                            {
                                throw new Exception("Analytical plan null");
                            }

                            LogManager.Info(string.Format("[{0}] - Create analyticalBreakdown : {1} ; {2} {3}", requestId, ventilatedPlan.Plan.Name, line.Section.Code, line.AllocatedAmount), typeof(SageOM));
                            if (!line.AllocatedAmount.IsApproximately(0))
                            {
                                IBOEcritureA3 ecritureA = (IBOEcritureA3)pEcriture.FactoryEcritureA.Create();

                                if (lastVentilatedLine == line)
                                {
                                    ecritureA.EA_Montant = restValue;
                                }
                                else
                                {
                                    if (DeviseShouldBeConvert(encoder, companyDevise))
                                    {
                                        ecritureA.EA_Montant = companyDevise.Convert(encoder.Devise, line.AllocatedAmount);
                                    }
                                    else
                                    {
                                        ecritureA.EA_Montant = line.AllocatedAmount;
                                    }
                                }

                                // Each created line reduces the remainder by its actual amount,
                                // including conversions, which is what the last line then
                                // receives.
                                restValue -= ecritureA.EA_Montant;

                                // The section is looked up by the plan found from its label and by
                                // the section code; a failed section read is not rewrapped here.
                                ecritureA.CompteA = baseCompta.FactoryCompteA.ReadNumero(GetAnalyticalPlanFromCode(ventilatedPlan.Plan.Name, baseCompta), line.Section.Code);
                                ecritureA.Write();

                                LogManager.Info(string.Format("[{0}] - Create analyticalBreakdown : {1} ; {2} {3} Created ( {4} )", requestId, ventilatedPlan.Plan.Name, line.Section.Code, ecritureA.EA_Montant, ecritureA.OID.GetHashCode()), typeof(SageOM));
                            }
                            else
                            {
                                LogManager.Warn(string.Format("[{0}] - Create analyticalBreakdown : {1} ; {2} {3} Skipped (Amount == 0)", requestId, ventilatedPlan.Plan.Name, line.Section.Code, line.AllocatedAmount), typeof(SageOM));
                            }
                        }
                    }
                }
            }
        }

        private static IBPAnalytique3 GetAnalyticalPlanFromCode(string pIntitule, IBSCPTAApplication3 baseCompta)
        {
            try
            {
                // Plans are looked up by label (ReadIntitule), matching how
                // ImportAnalyticBreakdownModels names them; any failure is wrapped into
                // OBSageObjectNotFoundException for the Plan.
                return baseCompta.FactoryAnalytique.ReadIntitule(pIntitule);
            }
            catch (Exception e)
            {
                throw new OBSageObjectNotFoundException(string.Format("Plan analytique ( {0} ) non trouvé", pIntitule), "Plan", pIntitule, e);
            }
        }

        private static IBPReglement3 GetPayMode(LineAccountEntry pLine, IBSCPTAApplication3 baseCompta, string requestId)
        {
            //is the dataBase contains at least one payment mode ?
            if (baseCompta.FactoryReglement.List.Count == 0)
            {
                // Without any payment mode in the database, the line gets no payment mode.
                return null;
            }

            //is the customer specified a payment mode ?
            //search payment mode ( intitule or code ) in baseCompta.FactoryReglement.List
            var payModeFieldValue = GetOmFieldValue(pLine.Information, SageConst.OmField_PayMode, requestId);
            // The PayMode field is matched, ignoring case, against each payment mode's label or
            // its code, and the first match wins.
            if (!string.IsNullOrWhiteSpace(payModeFieldValue))
            {
                foreach (IBPReglement3 oPayMode in baseCompta.FactoryReglement.List)
                {
                    if (oPayMode.R_Intitule.Equals(payModeFieldValue, StringComparison.InvariantCultureIgnoreCase) || oPayMode.R_Code.Equals(payModeFieldValue, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return oPayMode;
                    }
                }
            }

            // Without a PayMode value or without a match, the element at index 1 of the payment
            // mode list is returned instead.
            return (IBPReglement3)baseCompta.FactoryReglement.List[1];
        }

        /// <summary>
        /// Zero amounts produce no encoder line. Otherwise the general account is found or created,
        /// and when its CG_Tiers flag is set, the entry's first personal account line, as returned
        /// by FirstPersonalAccountLine, supplies the tiers, which is created if needed. Without
        /// such a line, the entry is left without a tiers and only a log is written.
        /// </summary>
        private static void ExportAccountEntryGenericLine(IPMEncoder encoder, AccountEntry pEntry, LineAccountEntry pLine, IBPDevise2 companyDevise, bool isLastLine, IBSCPTAApplication3 baseCompta, Tuple<IBOCompteG3, IBOTiers3> tiersContrepartie, string requestId)
        {
            LogManager.Info(string.Format("[{0}] - Export Document {1} create generic Line label : {2} account : {3} amount : {4}", requestId, pEntry.Id, pLine.LabelLine, pLine.AccountNumber, pLine.Amount), typeof(SageOM));
            if (!pLine.Amount.Value.IsApproximately(0))
            {
                IBOCompteG3 oAccount = GetOrCreateGenericAccount(pLine, baseCompta, requestId);

                IBOEcriture3 oEcritureIn = (IBOEcriture3)encoder.FactoryEcritureIn.Create();
                oEcritureIn.EC_Montant = pLine.Amount.Value;
                oEcritureIn.CompteG = oAccount;

                if (oAccount.CG_Tiers)
                {
                    LogManager.Info(string.Format("[{0}] - Export Document {1} create generic Line label : {2} account : {3} account need thirdpart informations", requestId, pEntry.Id, pLine.LabelLine, pLine.AccountNumber), typeof(SageOM));

                    LineAccountEntry firstPersonalAccountLineEntry = pEntry.FirstPersonalAccountLine();
                    if (firstPersonalAccountLineEntry != null)
                    {
                        LogManager.Info(string.Format("[{0}] - Export Document {1} create generic Line label : {2} account : {3} account need thirdpart informations. looking for account : {4}", requestId, pEntry.Id, pLine.LabelLine, pLine.AccountNumber, firstPersonalAccountLineEntry.AccountNumber), typeof(SageOM));
                        oEcritureIn.Tiers = GetOrCreateThirdPart(firstPersonalAccountLineEntry, baseCompta, requestId);
                        if (oEcritureIn.Tiers != null)
                        {
                            LogManager.Info(string.Format("[{0}] - Export Document {1} create generic Line label : {2} account : {3} account need thirdpart informations. looking for account : {4} account set in accountEntry", requestId, pEntry.Id, pLine.LabelLine, pLine.AccountNumber, firstPersonalAccountLineEntry.AccountNumber), typeof(SageOM));
                        }
                    }
                    else
                    {
                        LogManager.Info(string.Format("[{0}] - Export Document {1} create generic Line label : {2} account : {3} account need thirdpart informations but no thirdpart found in this accountEntry", requestId, pEntry.Id, pLine.LabelLine, pLine.AccountNumber), typeof(SageOM));
                    }
                }

                ExportAccountEntryLine(encoder, oEcritureIn, pEntry, pLine, companyDevise, isLastLine, baseCompta, tiersContrepartie, requestId);
                LogManager.Info(string.Format("[{0}] - Export Document {1} create generic Line label : {2} account : {3} amount : {4} Created ( {5} )", requestId, pEntry.Id, pLine.LabelLine, pLine.AccountNumber, pLine.Amount, oEcritureIn.OID.GetHashCode()), typeof(SageOM));
            }
            else
            {
                LogManager.Info(string.Format("[{0}] - Export Document {1} create generic Line label : {2} account : {3} amount : {4} Skipped (Amount == 0)", requestId, pEntry.Id, pLine.LabelLine, pLine.AccountNumber, pLine.Amount.Value), typeof(SageOM));
            }
        }

        /// <summary>
        /// Existence is checked among general accounts by AccountNumber; a missing account is
        /// created according to the line's AccountType and then read back, so a creation that
        /// produces no general account ends in OBSageObjectNotFoundException.
        /// </summary>
        private static IBOCompteG3 GetOrCreateGenericAccount(LineAccountEntry line, IBSCPTAApplication3 baseCompta, string requestId)
        {
            if (!baseCompta.FactoryCompteG.ExistNumero(line.AccountNumber))
            {
                CreateAccount(line, baseCompta, requestId);
            }

            return GetAccountFromNumber(line.AccountNumber, baseCompta);
        }
    }
}
