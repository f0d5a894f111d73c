/*
 * Builds the sign-up page in code: a scroll view holds a logo and a white frame with a 17-row form
 * grid. Customer and employee controls share grid rows, so the employee ones start hidden.
 */
using ZalbeRio.Models;
using Xamarin.Forms;

namespace ZalbeRio.Pages
{
    public partial class SignUpNew : ContentPage
    {
        private ScrollView scrollView;
        /// <summary>
        /// CustNoFrame and FranchiseFrame both sit in grid row 9, and CCFrame shares row 10 with
        /// CreateCustButton.
        /// </summary>
        private Frame EmailFrame, NumberFrame, VerificationPhoneFrame, PasswordFrame, PasswordReqFrame, ConfirmPasswordFrame, CustNoFrame, FranchiseFrame, CCFrame;
        private CustomEntry EmailButton, PhoneButton, VerificationPhoneEntry, PasswordButton, ConfirmPasswordButton, GivenName, Surname, CustNo;
        private Button CodeNoSendButton, VerifyPhButton, ReSendPhButton, CreateCustButton, CancelCustButton, CreateEmpButton, CancelEmpButton;
        private Label passwordRequirementsLabel, GotoSignInCustLabel, Gotosigninemp;
        private CustomPicker Role, FCenter, CCenter;
        private ActivityIndicator activityIndicator;

        private void InitializeComponent()
        {
            // Resources to change visual state of Entries and Pickers on focused/ unfocused
            var MyCustomEntryStyle = new Style(typeof(Entry))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent },
                    new Setter { Property = Entry.TextColorProperty, Value = Color.Black },
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 35d },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(0) },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Entry.FontSizeProperty, Value = 14d },
                    new Setter { Property = Entry.IsPasswordProperty, Value = false },
                    new Setter { Property = InputView.KeyboardProperty, Value = Keyboard.Default },
                    new Setter { Property = Entry.ReturnTypeProperty, Value = ReturnType.Done },
                    new Setter { Property = Entry.ClearButtonVisibilityProperty, Value = ClearButtonVisibility.WhileEditing },
                    new Setter { Property = Entry.PlaceholderColorProperty, Value = Color.FromRgba(153, 153, 153, 255) },
                    new Setter
                    {
                        Property = VisualStateManager.VisualStateGroupsProperty,
                        Value = new VisualStateGroupList
                        {
                            new VisualStateGroup
                            {
                                Name = "CommonStates",
                                States =
                                {
                                    new VisualState
                                    {
                                        Name = "Normal",
                                        Setters =
                                        {
                                            new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent },
                                            new Setter { Property = Entry.PlaceholderColorProperty, Value = Color.FromRgba(153, 153, 153, 255) }
                                        }
                                    },
                                    new VisualState
                                    {
                                        Name = "Focused",
                                        Setters =
                                        {
                                            new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent },
                                            new Setter { Property = Entry.PlaceholderColorProperty, Value = Color.FromRgba(153, 153, 153, 255) }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            };
            var MyCustomPickerStyle = new Style(typeof(Picker))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent },
                    new Setter { Property = Picker.TextColorProperty, Value = Color.Black },
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 35d },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(0) },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Picker.FontSizeProperty, Value = 14d },
                    new Setter
                    {
                        Property = VisualStateManager.VisualStateGroupsProperty,
                        Value = new VisualStateGroupList
                        {
                            new VisualStateGroup
                            {
                                Name = "CommonStates",
                                States =
                                {
                                    new VisualState
                                    {
                                        Name = "Normal",
                                        Setters =
                                        {
                                            new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent }
                                        }
                                    },
                                    new VisualState
                                    {
                                        Name = "Focused",
                                        Setters =
                                        {
                                            new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            };

            // UI CODE
            Shell.SetNavBarIsVisible(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            BackgroundColor = Color.FromRgba(0, 99, 0, 255);
            this.Resources = new ResourceDictionary();
            Resources.Add("NoUnderlineEntryStyle", MyCustomEntryStyle);
            Resources.Add("NoUnderlinePickerStyle", MyCustomPickerStyle);
            scrollView = new ScrollView();
            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                    }
            };

            grid.Children.Add(new Image
            {
                Margin = new Thickness(-10, 10, -10, 10),
                Source = ImageSource.FromFile("icon.png"),
                Aspect = Aspect.AspectFit,
                HeightRequest = 90,
                WidthRequest = 40
            }, 0, 0); // Column 0

            var frame = new Frame
            {
                Margin = new Thickness(0, 0, 0, 0),
                BorderColor = Color.FromRgba(28, 55, 92, 255),
                HasShadow = true,
                CornerRadius = 50,
                HeightRequest = 1100,
                BackgroundColor = Color.White,

            };

            var formGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 12,
                Padding = new Thickness(20, 50, 20, 0),
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(40) },
                    new RowDefinition { Height = new GridLength(40) },
                    new RowDefinition { Height = new GridLength(40) },
                    new RowDefinition { Height = new GridLength(40) },
                    new RowDefinition { Height = new GridLength(40) },
                    new RowDefinition { Height = new GridLength(40) },
                    new RowDefinition { Height = new GridLength(40) },
                    new RowDefinition { Height = new GridLength(40) },
                    new RowDefinition { Height = new GridLength(40) },
                    new RowDefinition { Height = new GridLength(40) },
                    new RowDefinition { Height = new GridLength(40) },
                    new RowDefinition { Height = new GridLength(40) },
                    new RowDefinition { Height = new GridLength(40) },
                    new RowDefinition { Height = new GridLength(40) },
                    new RowDefinition { Height = new GridLength(40) },
                    new RowDefinition { Height = new GridLength(40) },
                    new RowDefinition { Height = new GridLength(40) },
                }
            };

            var label = new Label
            {
                Margin = new Thickness(0, -40, 0, 0),
                Text = "Welcome to RenreFen.",
                FontSize = 24,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(label, 0);
            formGrid.Children.Add(label);

            EmailFrame = new Frame
            {
                Margin = new Thickness(0, -40, 0, 40),
                BackgroundColor = Color.FromRgba(229, 233, 240, 255),
                CornerRadius = 10,
                Padding = new Thickness(0),
                HasShadow = false
            };
            Grid.SetRow(EmailFrame, 1);
            EmailButton = new CustomEntry
            {
                Margin = new Thickness(5, 5, 5, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgba(229, 233, 240, 255),
                Style = Resources["NoUnderlineEntryStyle"] as Style,
                Placeholder = "Email"
            };

            EmailButton.SetBinding(Entry.TextProperty, new Binding("Email"));

            var emailgrid = new Grid();
            emailgrid.Children.Add(EmailButton);
            EmailFrame.Content = emailgrid;

            formGrid.Children.Add(EmailFrame);

            // Number Frame
            NumberFrame = new Frame
            {
                Margin = new Thickness(0, -40, 0, 40),
                BackgroundColor = Color.FromRgba(229, 233, 240, 255),
                CornerRadius = 10,
                Padding = new Thickness(0),
                HasShadow = false
            };
            Grid.SetRow(NumberFrame, 2);
            PhoneButton = new CustomEntry
            {
                Margin = new Thickness(5, 5, 5, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgba(229, 233, 240, 255),
                Style = Resources["NoUnderlineEntryStyle"] as Style,
                Keyboard = Keyboard.Telephone,
                Placeholder = "Phone Number",
                MaxLength = 20
            };
            Grid.SetColumn(PhoneButton, 0); // Column 0
            PhoneButton.SetBinding(Entry.TextProperty, new Binding("Phone"));
            PhoneButton.Unfocused += PhoneButton_Unfocused;

            var phoneLayout = new Grid();
            phoneLayout.Children.Add(PhoneButton);
            NumberFrame.Content = phoneLayout;

            formGrid.Children.Add(NumberFrame);


            // Add CodeNoSendButton to the grid layout
            CodeNoSendButton = new Button
            {
                CornerRadius = 10,
                Margin = new Thickness(0, -40, 0, 40),
                Text = "Send Code",
                BackgroundColor = Color.FromRgba(0, 99, 0, 255),
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                WidthRequest = 120,
                HeightRequest = 13
            };
            Grid.SetRow(CodeNoSendButton, 3);
            CodeNoSendButton.Clicked += OnSendPhoneCodeClicked;
            formGrid.Children.Add(CodeNoSendButton);

            // Add VerificationPhoneFrame to the grid layout
            VerificationPhoneFrame = new Frame
            {
                Margin = new Thickness(0, -40, 0, 40),
                BackgroundColor = Color.FromRgba(229, 233, 240, 255),
                CornerRadius = 10,
                Padding = new Thickness(0),
                HasShadow = false,
                IsVisible = false
            };
            Grid.SetRow(VerificationPhoneFrame, 3);
            var VerificationPhoneGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            VerificationPhoneEntry = new CustomEntry
            {
                Margin = new Thickness(5, 5, 5, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgba(229, 233, 240, 255),
                Keyboard = Keyboard.Numeric,
                Style = Resources["NoUnderlineEntryStyle"] as Style,
                Placeholder = "Enter Code",
                IsVisible = false
            };
            VerificationPhoneGrid.Children.Add(VerificationPhoneEntry);

            VerifyPhButton = new Button
            {
                Text = "Verify",
                BackgroundColor = Color.FromRgba(0, 99, 0, 255),
                TextColor = Color.White,
                IsVisible = false
            };
            Grid.SetColumn(VerifyPhButton, 1);
            VerifyPhButton.Clicked += OnVerifyPhoneClicked;
            VerificationPhoneGrid.Children.Add(VerifyPhButton);

            ReSendPhButton = new Button
            {
                Text = "Re-send",
                BackgroundColor = Color.White,
                TextColor = Color.FromRgba(0, 99, 0, 255),
                BorderColor = Color.Black,
                IsVisible = false
            };
            Grid.SetColumn(ReSendPhButton, 2);
            ReSendPhButton.Clicked += OnSendPhoneCodeClicked;
            VerificationPhoneGrid.Children.Add(ReSendPhButton);
            VerificationPhoneFrame.Content = VerificationPhoneGrid;
            formGrid.Children.Add(VerificationPhoneFrame);


            // Add PasswordFrame to the grid layout
            PasswordFrame = new Frame
            {
                Margin = new Thickness(0, -40, 0, 40),
                BackgroundColor = Color.FromRgba(229, 233, 240, 255),
                CornerRadius = 10,
                Padding = new Thickness(0),
                HasShadow = false
            };
            Grid.SetRow(PasswordFrame, 4);
            PasswordButton = new CustomEntry
            {
                Margin = new Thickness(5, 5, 5, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgba(229, 233, 240, 255),
                Style = Resources["NoUnderlineEntryStyle"] as Style,
                IsPassword = true,
                Placeholder = "Password"
            };
            PasswordButton.SetBinding(Entry.TextProperty, new Binding("Password"));
            PasswordButton.TextChanged += OnPasswordTextChanged;

            PasswordFrame.Content = PasswordButton;
            formGrid.Children.Add(PasswordFrame);

            PasswordReqFrame = new Frame
            {
                BackgroundColor = Color.FromRgba(229, 233, 240, 255),
                CornerRadius = 10,
                Padding = new Thickness(0),
                HasShadow = false,
                IsVisible = false,
            };
            Grid.SetRow(PasswordReqFrame, 5);
            passwordRequirementsLabel = new Label
            {
                TextColor = Color.Red,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                IsVisible = false,
            };
            Grid.SetRow(passwordRequirementsLabel, 1);
            PasswordReqFrame.Content = passwordRequirementsLabel;
            formGrid.Children.Add(PasswordReqFrame);

            // Add ConfirmPasswordFrame to the grid layout
            ConfirmPasswordFrame = new Frame
            {
                Margin = new Thickness(0, -40, 0, 40),
                BackgroundColor = Color.FromRgba(229, 233, 240, 255),
                CornerRadius = 10,
                Padding = new Thickness(0),
                HasShadow = false
            };
            Grid.SetRow(ConfirmPasswordFrame, 5);
            ConfirmPasswordButton = new CustomEntry
            {
                Margin = new Thickness(5, 5, 5, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgba(229, 233, 240, 255),
                Style = Resources["NoUnderlineEntryStyle"] as Style,
                IsPassword = true,
                Placeholder = "Confirm Password"
            };
            ConfirmPasswordButton.TextChanged += OnConfirmPasswordTextChanged;

            ConfirmPasswordFrame.Content = ConfirmPasswordButton;
            formGrid.Children.Add(ConfirmPasswordFrame);


            var GivenNameFrame = new Frame
            {
                BackgroundColor = Color.FromRgba(229, 233, 240, 255),
                Margin = new Thickness(0, -40, 0, 40),
                CornerRadius = 10,
                Padding = new Thickness(0),
                HasShadow = false
            };
            Grid.SetRow(GivenNameFrame, 6);
            GivenName = new CustomEntry
            {
                Margin = new Thickness(5, 5, 5, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgba(229, 233, 240, 255),
                Style = Resources["NoUnderlineEntryStyle"] as Style,
                Placeholder = "Given Name"
            };
            GivenName.SetBinding(Entry.TextProperty, new Binding("FN"));

            GivenNameFrame.Content = GivenName;
            formGrid.Children.Add(GivenNameFrame);

            var SurNameFrame = new Frame
            {
                BackgroundColor = Color.FromRgba(229, 233, 240, 255),
                Margin = new Thickness(0, -40, 0, 40),
                CornerRadius = 10,
                Padding = new Thickness(0),
                HasShadow = false
            };
            Grid.SetRow(SurNameFrame, 7);
            Surname = new CustomEntry
            {
                Margin = new Thickness(5, 5, 5, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgba(229, 233, 240, 255),
                Style = Resources["NoUnderlineEntryStyle"] as Style,
                Placeholder = "Last Name"
            };
            Surname.SetBinding(Entry.TextProperty, new Binding("LN"));

            SurNameFrame.Content = Surname;
            formGrid.Children.Add(SurNameFrame);

            var RoleFrame = new Frame
            {
                BackgroundColor = Color.FromRgba(229, 233, 240, 255),
                Margin = new Thickness(0, -40, 0, 40),
                CornerRadius = 10,
                Padding = new Thickness(0),
                HasShadow = false
            };
            Grid.SetRow(RoleFrame, 8);
            Role = new CustomPicker
            {
                Title = "Select Role",
                Style = Resources["NoUnderlinePickerStyle"] as Style,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(5, 5, 5, 5),
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgba(229, 233, 240, 255),
            };
            Role.SelectedIndexChanged += OnRoleSelectedIndexChanged;
            Role.ItemsSource = new string[]
                {
                    "Customer", "Employee"
                };
            RoleFrame.Content = Role;
            formGrid.Children.Add(RoleFrame);

            CustNoFrame = new Frame
            {
                Margin = new Thickness(0, -40, 0, 40),
                BackgroundColor = Color.FromRgba(229, 233, 240, 255),
                CornerRadius = 10,
                Padding = new Thickness(0),
                HasShadow = false,
                IsVisible = false
            };
            Grid.SetRow(CustNoFrame, 9);
            CustNo = new CustomEntry
            {
                Margin = new Thickness(5, 5, 5, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgba(229, 233, 240, 255),
                Keyboard = Keyboard.Numeric,
                IsVisible = false,
                Style = Resources["NoUnderlineEntryStyle"] as Style,
                Placeholder = "Customer Number"
            };
            CustNo.SetBinding(Entry.TextProperty, new Binding("CustNo"));
            CustNoFrame.Content = CustNo;
            formGrid.Children.Add(CustNoFrame);

            CreateCustButton = new Button
            {
                Margin = new Thickness(0, -40, 0, 40),
                Text = "Create",
                BackgroundColor = Color.FromRgba(0, 99, 0, 255),
                CornerRadius = 20,
                TextColor = Color.White
            };
            Grid.SetRow(CreateCustButton, 10);
            CreateCustButton.Clicked += GoToSignUp;
            formGrid.Children.Add(CreateCustButton);

            CancelCustButton = new Button
            {
                Margin = new Thickness(0, -45, 0, 45),
                Text = "Cancel",
                BackgroundColor = Color.FromRgba(229, 233, 240, 255),
                IsVisible = true,
                CornerRadius = 20,
                TextColor = Color.FromRgba(0, 99, 0, 255)
            };
            Grid.SetRow(CancelCustButton, 11);
            CancelCustButton.Clicked += OnCancel;
            formGrid.Children.Add(CancelCustButton);

            // Go back to login page
            GotoSignInCustLabel = new Label
            {
                Margin = new Thickness(40, -50, 0, 50)
            };
            Grid.SetRow(GotoSignInCustLabel, 12);

            var customerSignInText = new FormattedString();
            customerSignInText.Spans.Add(new Span { Text = "Already have an account? " });
            customerSignInText.Spans.Add(new Span { Text = "Go back.", TextColor = Color.FromRgba(0, 99, 0, 255) });

            GotoSignInCustLabel.FormattedText = customerSignInText;

            var customerSignInTap = new TapGestureRecognizer();
            customerSignInTap.Tapped += OnSignInTapped;
            GotoSignInCustLabel.GestureRecognizers.Add(customerSignInTap);
            formGrid.Children.Add(GotoSignInCustLabel);

            FranchiseFrame = new Frame
            {
                Margin = new Thickness(0, -40, 0, 40),
                BackgroundColor = Color.FromRgba(229, 233, 240, 255),
                CornerRadius = 10,
                Padding = new Thickness(0),
                HasShadow = false,
                IsVisible = false
            };
            Grid.SetRow(FranchiseFrame, 9);

            FCenter = new CustomPicker
            {
                Margin = new Thickness(5, 5, 5, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgba(229, 233, 240, 255),
                Style = Resources["NoUnderlinePickerStyle"] as Style,
                IsVisible = false
            };
            FCenter.SetBinding(Picker.ItemsSourceProperty, new Binding("SelectedFranchises"));
            FCenter.SetBinding(Picker.SelectedItemProperty, new Binding("SelectedRoute"));
            FCenter.Title = "Which state would you like to apply to?";
            FCenter.SelectedIndexChanged += FCenter_SelectedIndexChanged;

            FranchiseFrame.Content = FCenter;
            formGrid.Children.Add(FranchiseFrame);

            CCFrame = new Frame
            {
                Margin = new Thickness(0, -40, 0, 40),
                BackgroundColor = Color.FromRgba(229, 233, 240, 255),
                CornerRadius = 10,
                Padding = new Thickness(0),
                HasShadow = false,
                IsVisible = false
            };
            Grid.SetRow(CCFrame, 10);

            CCenter = new CustomPicker
            {
                Margin = new Thickness(5, 5, 5, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgba(229, 233, 240, 255),
                Style = Resources["NoUnderlinePickerStyle"] as Style,
                IsVisible = false
            };
            CCenter.SetBinding(Picker.ItemsSourceProperty, new Binding("CCPickerItems"));
            CCenter.SetBinding(Picker.SelectedItemProperty, new Binding("SelectedCostCenter"));
            CCenter.Title = "What location?";
            CCenter.SelectedIndexChanged += CCPicker_SelectedIndexChanged;
            CCenter.SetBinding(Picker.IsEnabledProperty, new Binding("IsCCPickerEnabled"));
            CCFrame.Content = CCenter;
            formGrid.Children.Add(CCFrame);

            CreateEmpButton = new Button
            {
                Margin = new Thickness(0, -40, 0, 40),
                Text = "Create",
                BackgroundColor = Color.FromRgba(0, 99, 0, 255),
                CornerRadius = 20,
                TextColor = Color.White,
                IsVisible = false
            };
            Grid.SetRow(CreateEmpButton, 11);
            CreateEmpButton.Clicked += GoToSignUp;
            formGrid.Children.Add(CreateEmpButton);

            CancelEmpButton = new Button
            {
                Margin = new Thickness(0, -45, 0, 45),
                Text = "Cancel",
                BackgroundColor = Color.FromRgba(229, 233, 240, 255),
                CornerRadius = 20,
                TextColor = Color.FromRgba(0, 99, 0, 255),
                IsVisible = false
            };
            Grid.SetRow(CancelEmpButton, 12);
            CancelEmpButton.Clicked += OnCancel;
            formGrid.Children.Add(CancelEmpButton);

            // Go back to login page
            Gotosigninemp = new Label
            {
                Margin = new Thickness(40, -50, 0, 50),
                IsVisible = false
            };
            Grid.SetRow(Gotosigninemp, 13);
            var employeeSignInText = new FormattedString();
            employeeSignInText.Spans.Add(new Span { Text = "Already have an account? " });
            employeeSignInText.Spans.Add(new Span { Text = "Go back.", TextColor = Color.FromRgba(0, 99, 0, 255) });
            Gotosigninemp.FormattedText = employeeSignInText;

            var employeeSignInTap = new TapGestureRecognizer();
            employeeSignInTap.Tapped += OnSignInTapped;
            Gotosigninemp.GestureRecognizers.Add(employeeSignInTap);

            formGrid.Children.Add(Gotosigninemp);

            activityIndicator = new ActivityIndicator
            {
                IsRunning = false,
                IsVisible = false,
                Color = Color.Black
            };
            AbsoluteLayout.SetLayoutFlags(activityIndicator, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(activityIndicator, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            activityIndicator.VerticalOptions = LayoutOptions.EndAndExpand;
            activityIndicator.HorizontalOptions = LayoutOptions.Center;
            activityIndicator.WidthRequest = 200; // Set the width you want
            activityIndicator.HeightRequest = 200; // Set the height you want

            formGrid.Children.Add(activityIndicator);

            // Add layout and title to the page

            frame.Content = formGrid;
            grid.Children.Add(frame, 0, 1); // Column 0
            scrollView.Content = grid;
            this.Content = scrollView;
        }
    }
}
