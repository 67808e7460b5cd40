/*
 * Summarizes one benefit account for display: balances, status, plan year and linked-account
 * details, plus read-only checks computed from them. The status text drives IsInactive, which
 * decides what GetStatusDescription returns, and AccountNameWithStatus joins the name to that
 * result. String members start empty, so the computed checks work before any data is set.
 */
using EvroRa.Resources;
using System;

namespace EvroRa.DTO
{
    public class AccountOverviewDTO : BaseDto
    {
        public string Id { get; set; } = "";

        public string AccountName { get; set; } = "";

        public string AccountDescription { get; set; } = "";

        public int AccountTypeId { get; set; }

        public string AccountType { get; set; } = "";

        public double? InvestmentBalance { get; set; } = 0.0;

        /// <summary>
        /// Lowercases AccountName with the current culture and then searches for the two resource
        /// strings, so a match is only possible if those strings are lowercase. A null AccountName
        /// throws.
        /// </summary>
        public bool HasInvestmentBalance => AccountName.ToLower().Contains(Strings.HSAComparison) || AccountName.ToLower().Contains(
        Strings.HSAFullComparison);

        public string AccountStatus { get; set; } = "";

        public string AccountMessages { get; set; } = "";

        public string PlanYear { get; set; } = "";

        public int InvestmentStatus { get; set; } = -1;

        public string LinkedAccountId { get; set; } = "";

        public string LinkedAccountName { get; set; } = "";

        public double AccountBalance { get; set; }

        public bool HasLinkedAccount { get; set; }

        public double? TotalAccountValue { get; set; } = 0.0;

        public double? AdvanceAvailableBalance { get; set; } = 0.0;

        public double? CashBalance { get; set; } = 0.0;

        /// <summary>
        /// Always adds a space, so an empty status leaves a trailing space after the name.
        /// </summary>
        public string AccountNameWithStatus => AccountName + " " + GetStatusDescription();

        public double? AvailabletoSpend { get; set; } = 0.0;

        public double? totalBalance { get; set; } = 0.0;

        public int? AccountStage { get; set; } = null;

        public double? TotalYTDContributions { get; set; } = 0.0;

        public double? AmountOwed { get; set; } = 0.0;

        public string OfferingName { get; set; } = "";

        public double? RolloverBalance { get; set; } = 0.0;

        /// <summary>
        /// Runs the same lowercase substring test on AccountType, but checks Strings.HSA in place
        /// of HSAComparison.
        /// </summary>
        public bool HasBeneficiaries => AccountType.ToLower().Contains(Strings.HSAFullComparison) || AccountType.ToLower().Contains(Strings.HSA);

        public bool? GracePeriod { get; set; } = false;

        public string GetStatusDescription()
        {
            // Appends the plan year only when the account is inactive and has a plan year. Status
            // "Closed" gives "Closed - " followed by the plan year, while "Active" stays
            // unchanged.
            return string.IsNullOrEmpty(PlanYear) ? AccountStatus : IsInactive() ? AccountStatus + " - " + PlanYear : AccountStatus;
        }

        public bool IsInactive()
        {
            // A status other than "Active", in any letter case, counts as inactive, and so does an
            // empty status.
            return !AccountStatus.Equals("Active", StringComparison.CurrentCultureIgnoreCase);
        }

        public bool IsHsa()
        {
            return AccountTypeId == 7;
        }

        public bool IsFSA()
        {
            return AccountTypeId == 9;
        }
        /// <summary>
        /// Negates IsHsa, so every type id except the one IsHsa matches returns true.
        /// </summary>
        public bool IsNotNotional()
        {
            return !IsHsa();
        }

    }
}
