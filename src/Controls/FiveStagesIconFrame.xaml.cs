/*
 * Shows one of five investment stages as an icon with a label, coloured by how it relates to the
 * user's current stage. Setting InvestmentStage looks up a static table of stage summaries to fill
 * the label, icon and accessibility name. Setting TitleText to a stage number compares it with
 * this frame's stage and recolours the icon, label and backdrop. It also writes the resulting
 * status and colours into the shared table entry and exposes that entry through CurrentStage.
 * InvestmentStage should be set before TitleText, because recolouring indexes the table with it.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using EvroRa.Common;
using EvroRa.Effects;
using EvroRa.ViewModel;
using EvroRa.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Xaml;
using EvroRa.Converters;

namespace EvroRa.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FiveStagesIconFrame : ContentView
    {
        public static BindableProperty UserCurrentInvestmentStageProperty = BindableProperty.Create("UserCurrentInvestmentStage", typeof(string), typeof(FiveStagesIconFrame));
        public static BindableProperty InvestmentStageProperty = BindableProperty.Create("InvestmentStage", typeof(string), typeof(FiveStagesIconFrame), propertyChanged:OnInvestmentStagePropertyChange);
       
        public string UserCurrentInvestmentStage
        {
            get => (string)GetValue(UserCurrentInvestmentStageProperty);
            set => SetValue(UserCurrentInvestmentStageProperty, value);
        }

        public string InvestmentStage
        {
            get => (string)GetValue(InvestmentStageProperty);
            set => SetValue(InvestmentStageProperty, value);
        }

        /// <summary>
        /// Fills the visuals from the table entry keyed by the new stage string. A string outside
        /// "0" to "4" makes the dictionary lookup throw, while a null or non-string value leaves
        /// the visuals unchanged.
        /// </summary>
        private static void OnInvestmentStagePropertyChange(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is FiveStagesIconFrame control)
            {
                if (newValue is string stage)
                {
                    InvestmentStageSummary data = stagesConfig[stage];

                    control.LabelText.Text = data.Title;
                    control.StageIcon.IconFilePath = data.Icon;
                    AutomationProperties.SetName(control.MainGrid, data.Title);
                }
            }
        }

        /// <summary>
        /// Two-way string holding the user's current stage number; each change triggers recolouring
        /// through TitleTextPropertyChanged.
        /// </summary>
        public static readonly BindableProperty TitleTextProperty = BindableProperty.Create("TitleText", typeof(string), typeof(FiveStagesIconFrame), "", BindingMode.TwoWay, propertyChanged:TitleTextPropertyChanged);
        public string TitleText
        {
            get => GetValue(TitleTextProperty).ToString();
            set => SetValue(TitleTextProperty, value);
        }

        /// <summary>
        /// Static, so every frame instance reads and writes the same five summary objects; the keys
        /// are the strings accepted by InvestmentStage.
        /// </summary>
        static Dictionary<string, InvestmentStageSummary> stagesConfig = new Dictionary<string, InvestmentStageSummary>
        {
            {"0",  new InvestmentStageSummary(0, Strings.Decide, SVGPath.DecideIcon)},
            {"1",  new InvestmentStageSummary(1, Strings.Open, SVGPath.OpenIcon) },
            {"2",  new InvestmentStageSummary(2, Strings.Use, SVGPath.UseIcon) },
            {"3",  new InvestmentStageSummary(3, Strings.Manage, SVGPath.ManageIcon) },
            {"4",  new InvestmentStageSummary(4, Strings.Optimize, SVGPath.OptimizeIcon) }
        };

        private static void TitleTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is FiveStagesIconFrame control)
            {
                SetColorForFrame(control);                
            }
        }

        /// <summary>
        /// The default reads stagesConfig, which works because static field initializers run in
        /// textual order and the table is declared above.
        /// </summary>
        public static BindableProperty CurrentStageProperty = BindableProperty.Create("CurrentStage", typeof(InvestmentStageSummary), typeof(FiveStagesIconFrame), stagesConfig["0"], BindingMode.TwoWay);
        
        public InvestmentStageSummary CurrentStage
        {
            get => (InvestmentStageSummary)GetValue(CurrentStageProperty);
            set => SetValue(CurrentStageProperty, value);
        }

        public FiveStagesIconFrame()
        {
            InitializeComponent();
        }

        private static void SetColorForFrame(FiveStagesIconFrame control)
        {
            // Nothing changes while TitleText is blank or not an integer, so the frame keeps its
            // previous colours.
            if (control == null || String.IsNullOrWhiteSpace(control.TitleText))
                return;

            if (!int.TryParse(control.TitleText, out int result))
                return;

            // Example: with InvestmentStage "1" (StageNumber 1), TitleText "1" gives current
            // orange, "2" gives complete green, and "0" gives future grey.
            if (result == stagesConfig[control.InvestmentStage].StageNumber)
            {
                control.StageIcon.ImageColor = Color.White;
                control.LabelText.TextColor = Colors.SynevanMenuOrange;
                control.BackgroundBoxView.BackgroundColor = Colors.SynevanMenuOrange;
                // Status and colours are stored on the shared entry, so other readers of that
                // summary see this frame's latest result.
                stagesConfig[control.InvestmentStage].StageStatus = StageStatus.CURRENT;
                stagesConfig[control.InvestmentStage].IconBackgroundColor = Colors.SynevanMenuOrange;
                stagesConfig[control.InvestmentStage].IconColor = Color.White;
            }
            else if (result > stagesConfig[control.InvestmentStage].StageNumber)
            {
                control.StageIcon.ImageColor = Color.White;
                control.LabelText.TextColor = Colors.FiveStagesGreen;
                control.BackgroundBoxView.BackgroundColor = Colors.FiveStagesGreen;
                stagesConfig[control.InvestmentStage].StageStatus = StageStatus.COMPLETE;
                stagesConfig[control.InvestmentStage].IconBackgroundColor = Colors.FiveStagesGreen;
                stagesConfig[control.InvestmentStage].IconColor = Color.White;
            }
            else if (result < stagesConfig[control.InvestmentStage].StageNumber)
            {
                control.StageIcon.ImageColor = Colors.SynevanFontColorLightGrey;
                control.LabelText.TextColor = Colors.SynevanFontColorLightGrey;
                control.BackgroundBoxView.BackgroundColor = Colors.LightGray;
                stagesConfig[control.InvestmentStage].StageStatus = StageStatus.FUTURE;
                stagesConfig[control.InvestmentStage].IconBackgroundColor = Colors.LightGray;
                stagesConfig[control.InvestmentStage].IconColor = Colors.SynevanFontColorLightGrey;
            }

            // Runs after every successful parse, handing the updated table entry to two-way
            // bindings on CurrentStage.
            control.CurrentStage = stagesConfig[control.InvestmentStage];
        }
    }
}
