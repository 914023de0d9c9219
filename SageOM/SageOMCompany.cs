using GatewayCommon;
using GatewayCommon.Helper;
using GatewayCommon.Models.Sage;
using Objets100cLib;
using System;
using System.Collections.Generic;

namespace SageOM
{
    public partial class SageOM
    {
        /// <summary>
        /// OMFIELD_PIECENUMBER when the document gives one, otherwise the journal's next piece
        /// number for the invoice period. A journal numbered by hand gives none.
        /// </summary>
        private static string GeneratePieceNumber(IBOJournal3 ledger, AccountEntry accountEntry, DateTime invoiceDate, string requestId)
        {
            var pieceNumber = GetOmFieldValue(accountEntry.Information, SageConst.OmField_PieceNumber, requestId);
            if (string.IsNullOrEmpty(pieceNumber) && ledger.JO_NumPiece != JournalNumPieceType.JournalNumPieceTypeManuelle)
            {
                pieceNumber = ledger[invoiceDate];
            }

            LogManager.Debug(string.Format("[{0}] - Journal {1} piece number : {2}", requestId, ledger.JO_Num, pieceNumber), typeof(SageOM));
            return pieceNumber;
        }

        /// <summary>
        /// Get the fiscal years of the company, as millisecond timestamps
        /// </summary>
        /// <returns></returns>
        private static List<FinancialPeriod> ImportFinancialPeriods(IBSCPTAApplication3 baseCompta, string requestId, string logServerPart)
        {
            LogManager.Debug(logServerPart + string.Format("[{0}] - Start getting FinancialPeriods", requestId), typeof(SageOM));

            var financialPeriods = new List<FinancialPeriod>();
            var companyDatabase = (IBPDossier2)baseCompta.FactoryDossier.List[1];
            // A company keeps up to five fiscal years; an unused one has no real start date.
            for (short i = 1; i <= 5; i++)
            {
                if (companyDatabase[i].Year > 1900)
                {
                    financialPeriods.Add(new FinancialPeriod(new DateTimeOffset(companyDatabase[i]).ToUnixTimeMilliseconds(), new DateTimeOffset(companyDatabase.get_D_FinExo(i)).ToUnixTimeMilliseconds()));
                }
            }

            LogManager.Info(logServerPart + string.Format("[{0}] - End getting FinancialPeriods - FinancialPeriods_Count = {1}", requestId, financialPeriods.Count), typeof(SageOM));

            return financialPeriods;
        }
    }
}
