namespace EvroRa.ViewModel
{
    /// <summary>
    /// One choice of a BindableRadioGroup: Name is its caption and Index the value the group's
    /// SelectedIndex takes when it is chosen.
    /// </summary>
    public class RadioGroupModel
    {
        public int Index { get; set; }

        public string Name { get; set; }
    }
}
