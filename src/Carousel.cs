/*
 * Holds the settable state for one carousel item. Balances and amounts are kept as ready-to-show
 * strings, and flags decide which parts appear. It also holds links to a Xamarin.Forms view and a
 * DashboardViewModel. It has no logic of its own, so whoever builds an instance must set every
 * value it needs.
 */
using EvroRa.DTO;
using EvroRa.Enums;
using EvroRa.ViewModel;
using Newtonsoft.Json;
using System.Collections.Generic;
using Xamarin.Forms;

namespace EvroRa
{
    public class Carousel
    {
        public string Balance { get; set; }

        public string Name { get; set; }

        public string Spend { get; set; }

        /// <summary>
        /// A live Xamarin.Forms View, so an instance carries a UI element and not just data.
        /// </summary>
        public View InitialView { get; set; }

        public List<AccountOverviewDTO> AccountOverviewList { get; set; }

        public DashboardViewModel DashboardViewModel { get; set; }

        public bool HasInvestments { get; set; }

        public string Investments { get; set; }

        public string HSACash { get; set; }

        public string HSAAdvance { get; set; }

        public bool HasHSOAD { get; set; }

        public bool HasFSA { get; set; }

        public bool IsHSA { get; set; }

        public string AvailabletoSpend { get; set; }

        public string BettermentNotification { get; set; }

        public string BettermentLink { get; set; }

        public EnrollmentState EnrollmentState { get; set; }

        public bool IsBettermentNotificationVisible { get; set; }

        public bool IsBettermentAmountVisible { get; set; }

        public string InvestmentAmount { get; set; }
    }
}
