using EvroRa.Controls;
using Polly;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PointFontSize = EvroRa.Controls.Extended.PointFontSize;

namespace EvroRa.Views
{
    /// <summary>
    ///     Class for designing Investment status control
    /// </summary>

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FiveStages
    {
        /// <summary>
        ///     Constructor
        /// </summary>
        public FiveStages()
        {
            // Creates the five named stage controls that the FixedStageNum callback writes to.
            InitializeComponent();
        }
       
        /// <summary>
        ///     Property holds the string value if it is fixed for entire app
        /// </summary>
        public string FixedStageNum
        {
            // Default is null, so the stage titles keep their own text until a string is set.
            get => (string) GetValue(FixedStageNumProperty);
            set => SetValue(FixedStageNumProperty, value);
        }

        #region Get/Set of Property Methods

        /// <summary>
        ///     On change of FixedStageNum sets the title text of all five stage controls
        /// </summary>
        /// <param name="bindable">FiveStages object</param>
        /// <param name="oldValue">Old Text</param>
        /// <param name="newValue">New Text</param>
        private static void OnStageStatusPropertyChange(BindableObject bindable, object oldValue, object newValue)
        {
            // Runs only when the value changes; null or any non-string leaves the current titles
            // as they are, so clearing the property does not clear them.
            if (bindable is FiveStages stages)
                if (newValue is string fixedStageNum)
                {
                    // Every stage, Decide through Optimize (InvestmentStage 0 to 4), gets the same
                    // text.
                    stages.DecideStageControl.TitleText = fixedStageNum;
                    stages.OpenStageControl.TitleText = fixedStageNum;
                    stages.UseStageControl.TitleText = fixedStageNum;
                    stages.ManageStageControl.TitleText = fixedStageNum;
                    stages.OptimizeStageControl.TitleText = fixedStageNum;
                }
        }

        /// <summary>
        ///     FixedStageNum bindable property
        /// </summary>
        public static BindableProperty FixedStageNumProperty =
            BindableProperty.Create(nameof(FixedStageNum), typeof(string),
                typeof(FiveStages), null, BindingMode.TwoWay, null, OnStageStatusPropertyChange);

        #endregion
    }
}
