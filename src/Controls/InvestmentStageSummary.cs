/*
 * Holds display data for one investment stage; the constructor sets number, title and icon, while
 * status and both colours keep their default values until assigned.
 */
using Xamarin.Forms;

namespace EvroRa.Controls
{
    public class InvestmentStageSummary
    {
        public InvestmentStageSummary(int stageNumber, string title, string icon)
        {
            this.StageNumber = stageNumber;
            this.Title = title;
            this.Icon = icon;
        }

        public string Title { get; set; }

        public string Icon { get; set; }

        public int StageNumber { get; set; }

        public int StageStatus { get; set; }

        public Color IconColor { get; set; }

        public Color IconBackgroundColor { get; set; }
    }
}
