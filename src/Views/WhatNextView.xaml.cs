/*
 * Backs a reusable Xamarin.Forms content view whose constructor only loads its XAML-declared
 * layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Views
{
    public partial class WhatNextView : ContentView
    {
        public WhatNextView()
        {
            InitializeComponent();
        }
    }
}
