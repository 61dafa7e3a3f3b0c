/*
 * Steps the user through a notice page and three about pages with Next and Previous buttons,
 * switching panel visibility to match the page held in currentDisplayPage. Next on the last page
 * copies the two checkbox states into public fields, sets isReadIntroWindow and closes, so those
 * results can be read from the closed window. The constructor starts three looping animations
 * whose data GetAnimation loads through the main window's animation library and caches per tag.
 * Because of that cache, the two mouse controls receive one shared data object. The privacy link
 * opens a localized page picked from the current culture, then minimizes the window.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace RenviLix
{
    /// <summary>
    /// Interaction logic for IntroWindow.xaml
    /// </summary>
    public partial class IntroWindow : Window
    {
        /// <summary>
        /// Both default to true and change only when Next is pressed on the last page, so closing
        /// the window any other way leaves them true.
        /// </summary>
        public bool setTopMost = true;
        public bool setStartup = true;
        /// <summary>
        /// Must match the visible panel, because the click handlers branch on this value rather
        /// than on panel visibility.
        /// </summary>
        DisplayPage currentDisplayPage = DisplayPage.BriveriaNotice;

        /// <summary>
        /// Set here only on the final Next, so false after closing means the last page was never
        /// confirmed.
        /// </summary>
        public bool isReadIntroWindow = false;

        /// <summary>
        /// Per-tag caches for GetAnimation, null until the first successful load for that tag.
        /// </summary>
        private Animation_CombinedData Animation_CombinedData_IntroWindowMouse;
        private Animation_CombinedData Animation_CombinedData_IntroWindowPage3;
        public IntroWindow()
        {
            InitializeComponent();
            // Called after InitializeComponent because it adds controls to panels defined in the
            // XAML.
            PlayAnimation();
        }

        private void PlayAnimation()
        {
            try
            {
                //AboutVirtual Page3
                AnimationUserControl aniAnimationUserControl = new AnimationUserControl(true);
                // This is the large looping animation for the third about page, sized 800 by 350,
                // while the two mouse animations below are 62 by 62.
                aniAnimationUserControl.AnimationData = GetAnimation(AnimationTag_Action.IntroWindowPage3);
                aniAnimationUserControl.PlayType = AnimationUserControl.AnimationPlayType.Loop;
                aniAnimationUserControl.Width = 800;
                aniAnimationUserControl.Height = 350;
                IntroWindowPage3.Children.Add(aniAnimationUserControl);

                //MouseAnimationLeft
                AnimationUserControl aniAnimationUserControlLeft = new AnimationUserControl(true);
                aniAnimationUserControlLeft.AnimationData = GetAnimation(AnimationTag_Action.IntroWindowMouse);
                aniAnimationUserControlLeft.PlayType = AnimationUserControl.AnimationPlayType.Loop;
                aniAnimationUserControlLeft.Width = 62;
                aniAnimationUserControlLeft.Height = 62;
                MouseAnimationLeft.Children.Add(aniAnimationUserControlLeft);

                //MouseAnimationRight
                AnimationUserControl aniAnimationUserControlRight = new AnimationUserControl(true);
                // This second request hits the cache filled for the left control, so both mouse
                // controls hold the same data object.
                aniAnimationUserControlRight.AnimationData = GetAnimation(AnimationTag_Action.IntroWindowMouse);
                aniAnimationUserControlRight.PlayType = AnimationUserControl.AnimationPlayType.Loop;
                aniAnimationUserControlRight.Width = 62;
                aniAnimationUserControlRight.Height = 62;
                MouseAnimationRight.Children.Add(aniAnimationUserControlRight);

                // Controls start only after all three are added. An exception earlier is logged
                // and leaves any controls already added unstarted.
                aniAnimationUserControlLeft.Start();
                aniAnimationUserControlRight.Start();
                aniAnimationUserControl.Start();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        /// <summary>
        /// Declared in the order the Next button walks through the pages.
        /// </summary>
        private enum DisplayPage
        {
            BriveriaNotice,
            AboutVirtualPet_1,
            AboutVirtualPet_2,
            AboutVirtualPet_3,
        };
        /// <summary>
        /// From page 2 this returns to page 1 and hides Previous. Any other state is treated as
        /// page 3 and returns to page 2, where Previous stays visible.
        /// </summary>
        private void PageUp_Click(object sender, RoutedEventArgs e)
        {
            if(currentDisplayPage == DisplayPage.AboutVirtualPet_2)
            {
                currentDisplayPage = DisplayPage.AboutVirtualPet_1;
                AboutVirtualPet_2.Visibility = Visibility.Hidden;
                AboutVirtualPet_1.Visibility = Visibility.Visible;
                Previous.Visibility = Visibility.Hidden;
            }
            else
            {
                currentDisplayPage = DisplayPage.AboutVirtualPet_2;
                AboutVirtualPet_3.Visibility = Visibility.Hidden;
                AboutVirtualPet_2.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Leaving the notice page also swaps the privacy title for the intro title, and Previous
        /// first appears on page 2.
        /// </summary>
        private void PageDown_Click(object sender, RoutedEventArgs e)
        {
            if (currentDisplayPage == DisplayPage.BriveriaNotice)
            {
                currentDisplayPage = DisplayPage.AboutVirtualPet_1;
                BriveriaNotice.Visibility = Visibility.Hidden;
                AboutVirtualPet_1.Visibility = Visibility.Visible;
                PrivacyTitle.Visibility = Visibility.Hidden;
                IntroTitle.Visibility = Visibility.Visible;
            }
            else if (currentDisplayPage == DisplayPage.AboutVirtualPet_1)
            {
                currentDisplayPage = DisplayPage.AboutVirtualPet_2;
                AboutVirtualPet_1.Visibility = Visibility.Hidden;
                AboutVirtualPet_2.Visibility = Visibility.Visible;
                Previous.Visibility = Visibility.Visible;
            }
            else if (currentDisplayPage == DisplayPage.AboutVirtualPet_2)
            {
                currentDisplayPage = DisplayPage.AboutVirtualPet_3;
                AboutVirtualPet_2.Visibility = Visibility.Hidden;
                AboutVirtualPet_3.Visibility = Visibility.Visible;               
            }
            else
            {
                // IsChecked is a nullable bool, so Value requires each checkbox to hold true or
                // false at this point.
                setTopMost = StayOnTop.IsChecked.Value;
                setStartup = StarWithWindow.IsChecked.Value;
                isReadIntroWindow = true;
                this.Close();
            }
        }
        /// <summary>
        /// Picks the page by testing the culture name for substrings in order, so the first match
        /// wins, and Contains is case-sensitive. Some path segments differ from the language code:
        /// ja maps to jp, ko to kr, nb to no and sv to se. For example, pt-BR opens the pt page,
        /// and a culture matching none of the tests, such as en-GB, opens the us page.
        /// </summary>
        private void PrivacyPolicyLinkClick(object sender, RoutedEventArgs e)
        {
            String locale = MultiLanguageHelper.CurrentCulture;
            if (locale.Contains("cs")) {
                // UseShellExecute is set so the address is handed to the shell, which opens it in
                // the default browser.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.vendor.example/cs/Terms_of_Use_Notice_Privacy_Policy/Privacy_Policy/") { UseShellExecute = true });
            }
            else if (locale.Contains("de")) {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.vendor.example/de/Terms_of_Use_Notice_Privacy_Policy/Privacy_Policy/") { UseShellExecute = true });
            }
            else if (locale.Contains("es")) {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.vendor.example/es/Terms_of_Use_Notice_Privacy_Policy/Privacy_Policy/") { UseShellExecute = true });
            }
            else if (locale.Contains("fi")) {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.vendor.example/fi/Terms_of_Use_Notice_Privacy_Policy/Privacy_Policy/") { UseShellExecute = true });
            }
            else if (locale.Contains("fr")) {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.vendor.example/fr/Terms_of_Use_Notice_Privacy_Policy/Privacy_Policy/") { UseShellExecute = true });
            }
            else if (locale.Contains("it")) {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.vendor.example/it/Terms_of_Use_Notice_Privacy_Policy/Privacy_Policy/") { UseShellExecute = true });
            }
            else if (locale.Contains("ja")) {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.vendor.example/jp/Terms_of_Use_Notice_Privacy_Policy/Privacy_Policy/") { UseShellExecute = true });
            }
            else if (locale.Contains("ko")) {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.vendor.example/kr/Terms_of_Use_Notice_Privacy_Policy/Privacy_Policy/") { UseShellExecute = true });
            }
            else if (locale.Contains("nb")) {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.vendor.example/no/Terms_of_Use_Notice_Privacy_Policy/Privacy_Policy/") { UseShellExecute = true });
            }
            else if (locale.Contains("nl")) {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.vendor.example/nl/Terms_of_Use_Notice_Privacy_Policy/Privacy_Policy/") { UseShellExecute = true });
            }
            else if (locale.Contains("pt")) {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.vendor.example/pt/Terms_of_Use_Notice_Privacy_Policy/Privacy_Policy/") { UseShellExecute = true });
            }
            else if (locale.Contains("ru")) {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.vendor.example/ru/Terms_of_Use_Notice_Privacy_Policy/Privacy_Policy/") { UseShellExecute = true });
            }
            else if (locale.Contains("sv")) {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.vendor.example/se/Terms_of_Use_Notice_Privacy_Policy/Privacy_Policy/") { UseShellExecute = true });
            }
            else if (locale.Contains("tr")) {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.vendor.example/tr/Terms_of_Use_Notice_Privacy_Policy/Privacy_Policy/") { UseShellExecute = true });
            }
            else if (locale.Contains("zh") || locale.Contains("ZH")) {
                // Both cases of zh and of cn are tested. A CN or cn region gives the cn page, and
                // any other Chinese culture, for example zh-TW or zh-HK, gives the tw page.
                if (locale.Contains("cn") || locale.Contains("CN")){
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.vendor.example/cn/Terms_of_Use_Notice_Privacy_Policy/Privacy_Policy/") { UseShellExecute = true });
                }
                else {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.vendor.example/tw/Terms_of_Use_Notice_Privacy_Policy/Privacy_Policy/") { UseShellExecute = true });
                }
            }
            else {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.vendor.example/us/Terms_of_Use_Notice_Privacy_Policy/Privacy_Policy/") { UseShellExecute = true });
            }
            // Reached after whichever branch ran. There is no catch here, so if Process.Start
            // throws, the window is not minimized and the exception leaves the handler.
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Returns cached data for the two known tags, loading it on first use with a
        /// Character-layer group at time 0, and any other tag gets a new empty
        /// Animation_CombinedData. If the library call throws, the error is logged, the cache stays
        /// null and the empty object is returned, so the next call tries again. If the library
        /// returns null, that null is returned and the next call also retries.
        /// </summary>
        private Animation_CombinedData GetAnimation(AnimationTag_Action animationTag)
        {
            Animation_CombinedData animation_CombinedData = new Animation_CombinedData();

            try
            {

                //when load animation, find it first, can't find then use new to find animation

                switch (animationTag)
                {
                    case AnimationTag_Action.IntroWindowPage3:
                        if (Animation_CombinedData_IntroWindowPage3 == null)
                        {
                            Animation_CombinedData tmp = new Animation_CombinedData(
                            new EventParameter
                            {
                                AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.IntroWindowPage3, 0)
                            });
                            Animation_CombinedData_IntroWindowPage3 = MainWindowViewModel.MainWindowViewModelHelper.AnimationLibraryHandler.GetAnimation_Combined(tmp);
                        }                       

                        animation_CombinedData = Animation_CombinedData_IntroWindowPage3;
                        break;

                    case AnimationTag_Action.IntroWindowMouse:
                        if (Animation_CombinedData_IntroWindowMouse == null)
                        {
                            Animation_CombinedData tmp = new Animation_CombinedData(
                                new EventParameter
                                {
                                    AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.IntroWindowMouse, 0)
                                });
                            Animation_CombinedData_IntroWindowMouse = MainWindowViewModel.MainWindowViewModelHelper.AnimationLibraryHandler.GetAnimation_Combined(tmp);
                        }
                        animation_CombinedData = Animation_CombinedData_IntroWindowMouse;
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            return animation_CombinedData;
        }

    }
}
