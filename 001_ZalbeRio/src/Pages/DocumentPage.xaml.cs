/*
 * Shows one onboarding document to an applicant and lets them sign it by typing their name, with
 * photos of an ID when the document needs an upload. The constructor binds the view model and
 * starts an async status check. That check reveals the section layout that matches the document's
 * name, then either locks the document as signed or leaves the sign button available and keeps any
 * earlier signature. The sign handler reads that signature, the ID type from the view model and
 * the two image sources filled by the camera handlers, then sends them through one of the view
 * model's submit methods. The other handlers reformat SSN, phone and numeric entries as the user
 * types, and show alerts when view model checks fail on focus loss.
 */
using ZalbeRio.Models;
using ZalbeRio.ViewModels;
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Security;
using System.Runtime.CompilerServices;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static ZalbeRio.Models.ApplicantDocuments;

namespace ZalbeRio.Pages
{
    public partial class DocumentPage : DocumentPageXaml
    {
        /// <summary>
        /// Created for each page and set as BindingContext. Form fields bind to it, and the
        /// handlers here call its validators and submit methods, which work on those bound values.
        /// </summary>
        private readonly DocumentPageViewModel viewModel;

        /// <summary>
        /// The document shown on this page. Its Name picks the section layout, DataType and
        /// IsUploadRequired pick the signing path, and Note carries the typed name into every
        /// submit call.
        /// </summary>
        public ApplicantDocuments documentSelected;

        /// <summary>
        /// Signature returned by the status check for a document that is not final. It is used only
        /// as the starting text of the name prompt on the HTML path, so a rejected document can be
        /// signed again without retyping the name.
        /// </summary>
        public string Signature;

        public DocumentPage(ApplicantDocuments document)
        {
            this.InitializeComponent();
            // The view model becomes BindingContext before the status check starts, so the check
            // and the bound form fields work on the same instance.
            viewModel = new DocumentPageViewModel();
            BindingContext = viewModel;
            documentSelected = document;
            // This runs as async void, so the constructor returns and the page can appear before
            // the status reply arrives. The section layout and the buttons change only once that
            // reply has been handled.
            CheckIfDocumentIsAlreadySignedAndSubmitted();
        }

        /// <summary>
        /// Tests substrings of documentSelected.Name in a fixed order and hands back the first
        /// matching section layout through obj. For example, a name containing both "Policy" and
        /// "Handbook" gets EmployeePolicySL. If no key matches, obj keeps the layout that was
        /// passed in.
        /// </summary>
        public void ReferenceStackLayoutToDocument(ApplicantDocuments document, ref StackLayout obj)
        {
            if (documentSelected.Name.Contains("Policy"))
            {
                obj = EmployeePolicySL;
            }
            else if (documentSelected.Name.Contains("Background"))
            {
                obj = BackgroundDisclosureSL;
            }
            else if (documentSelected.Name.Contains("Information"))
            {
                obj = IdInformationSL;
                // The ID information section is the only one that shows the first camera button
                // and the ID type picker. The status check hides them again if the document is
                // already final.
                CameraButton.IsVisible = true;
                IDPICKER.IsVisible = true;
            }
            else if (documentSelected.Name.Contains("M-4"))
            {
                obj = M4Form;
            }
            else if (documentSelected.Name.Contains("Discriminatory"))
            {
                obj = Discriminatory;
            }
            else if (documentSelected.Name.Contains("I-9"))
            {
                obj = FormI9HTML;
            }
            else if (documentSelected.Name.Contains("W-4"))
            {
                obj = FormW4HTML;
            }
            else if (documentSelected.Name.Contains("Handbook"))
            {
                obj = HandBook;
            }
            else if (documentSelected.Name.Contains("Driver"))
            {
                obj = DriverAgreements;
            }
            else if (documentSelected.Name.Contains("Waiver"))
            {
                obj = INSWAIVER;
            }
            else if (documentSelected.Name.Contains("ADP Direct Deposit"))
            {
                // The two ADP keys are tested last, so a name that also contains any earlier key
                // resolves to that earlier layout instead.
                obj = ADPEMPDIDP;
            }
            else if (documentSelected.Name.Contains("ADP Personal Data"))
            {
                obj = ADPPERSONAL;
            }
        }

        private async void CheckIfDocumentIsAlreadySignedAndSubmitted()
        {
            // A placeholder so SL is never null. If no name key matches, making this detached
            // layout visible changes nothing on screen.
            StackLayout SL = new StackLayout();
            try
            {
                var receivedResponse = await viewModel.CheckIfDocumentIsAlreadySignedAndSubmitted(documentSelected);


                // The layout is looked up only after the await, so the matching section appears
                // only once the status is known.
                ReferenceStackLayoutToDocument(documentSelected, ref SL);
                SL.IsVisible = true;

                // Three statuses lock the document. The section stays visible but disabled, the
                // stored signature and creation date are shown, and every signing and photo
                // control is hidden, overriding the ID section's camera and picker.
                if (receivedResponse.response.onbordingDocumentStatus == OnbordingDocumentStatus.Submitted || receivedResponse.response.onbordingDocumentStatus == OnbordingDocumentStatus.Completed || receivedResponse.response.onbordingDocumentStatus == OnbordingDocumentStatus.Accepted)
                {
                    SL.IsEnabled = false;
                    ApplicantSignatureLabel.IsVisible = true;
                    ApplicantSignatureValue.IsVisible = true;
                    ApplicantSignatureValue.Text = receivedResponse.response.Signature;
                    ApplicantSignatureDateLabel.IsVisible = true;
                    ApplicantSignatureDateValue.IsVisible = true;
                    ApplicantSignatureDateValue.Text = receivedResponse.response.CreatedDate.ToString();
                    SignButton.IsVisible = false;
                    CameraButton.IsVisible = false;
                    IDPICKER.IsVisible = false;

                }
                else
                {
                    // Every other status, including Rejected, leaves the document signable, and
                    // the stored name is kept to prefill the HTML name prompt.
                    Signature = receivedResponse.response.Signature;
                    if (receivedResponse.response.onbordingDocumentStatus == OnbordingDocumentStatus.Rejected)
                    {
                        // A rejected document also shows the manager's notes, so the applicant can
                        // see what to change before signing again.
                        ManagerNotes.IsVisible = true;
                        ManagerNotesLabel.Text = receivedResponse.response.Notes;
                    }
                    SignButton.IsVisible = true;
                }
            }
            catch (System.Exception x)
            {
                // Any failure lands here, including a missing response object. Controls keep
                // whatever state they reached before the throw, and the user sees only a generic
                // alert.
                Console.WriteLine("An error occurred: " + x.Message);
                await DisplayAlert("Error", "The document could not be loaded. Please try again later.", "OK");
            }
        }
        /// <summary>
        /// Takes one of three paths. HTML documents pass view model validation and then a
        /// government submit. Other documents that need no upload submit just the typed name.
        /// Documents that need an upload require both ID images and submit them with the name. On
        /// every path the name goes into documentSelected.Note before submission.
        /// </summary>
        private async void SignAndSubmitDocument(object sender, EventArgs e)
        {
            var userInput = string.Empty;
            if (documentSelected.DataType == "text/html")
            {
                // The prompt starts with Signature from the status check, so a returning signer
                // only has to confirm the stored name.
                userInput = await DisplayPromptAsync("Mandatory",
                                 "Enter Name",
                                        "OK", "Cancel",
                                        placeholder: "Enter input here",
                                         maxLength: -1,
                                        initialValue: Signature);
                // A cancelled prompt gives null, and a name of only spaces counts as empty. On
                // this path either case returns with no message; the other paths show "Please
                // Enter Name".
                if (!string.IsNullOrEmpty(userInput) && !string.IsNullOrWhiteSpace(userInput))
                {
                    documentSelected.Note = userInput;
                    // Hidden before validation and submit so a second tap cannot start another
                    // submit while this one is awaited. Each failure return makes it visible
                    // again.
                    SignButton.IsVisible = false;
                    // A non-empty string from the validator is the message to show. An empty
                    // string means the bound form fields passed.
                    var Validation = viewModel.ValidateDocument(documentSelected);
                    if (!string.IsNullOrEmpty(Validation))
                    {
                        await DisplayAlert("Information", Validation, "OK");
                        SignButton.IsVisible = true;
                        return;
                    }

                    var result = await viewModel.SignAndSubmitDocumentGovernment(documentSelected);
                    // The view model has shown why it failed; the button comes back for another try.
                    if (result?.HasErrors != false)
                    {
                        SignButton.IsVisible = true;
                        return;
                    }
                    // On success the signature block shows the typed name and today's local date
                    // in short form. Documents that were already signed show the stored
                    // CreatedDate instead.
                    SignButton.IsVisible = false;
                    ApplicantSignatureLabel.IsVisible = true;
                    ApplicantSignatureValue.IsVisible = true;
                    ApplicantSignatureValue.Text = userInput;
                    ApplicantSignatureDateLabel.IsVisible = true;
                    ApplicantSignatureDateValue.IsVisible = true;
                    ApplicantSignatureDateValue.Text = DateTime.Now.ToShortDateString();
                    await DisplayAlert("Information", "Document Signed Successfully", "OK");
                }

            }
            else
            {
                // Plain documents skip the validator and go straight to SignAndSubmitDocument with
                // the name.
                if (!documentSelected.IsUploadRequired)
                {
                    userInput = await DisplayPromptAsync("Mandatory",
                                "Enter Name",
                                       "OK", "Cancel",
                                       placeholder: "Enter input here",
                                        maxLength: -1,
                                       initialValue: string.Empty);
                    if (!string.IsNullOrEmpty(userInput) && !string.IsNullOrWhiteSpace(userInput))
                    {
                        documentSelected.Note = userInput;
                        SignButton.IsVisible = false;
                        var result = await viewModel.SignAndSubmitDocument(documentSelected);
                        if (result?.HasErrors != false)
                        {
                            SignButton.IsVisible = true;
                            return;
                        }
                        SignButton.IsVisible = false;
                        ApplicantSignatureLabel.IsVisible = true;
                        ApplicantSignatureValue.IsVisible = true;
                        ApplicantSignatureValue.Text = userInput;
                        ApplicantSignatureDateLabel.IsVisible = true;
                        ApplicantSignatureDateValue.IsVisible = true;
                        ApplicantSignatureDateValue.Text = DateTime.Now.ToShortDateString();
                        await DisplayAlert("Information", "Document Signed Successfully", "OK");
                    }
                    else
                    {
                        await DisplayAlert("Information", "Please Enter Name", "OK");
                    }
                }
                else if (documentSelected.IsUploadRequired)
                {
                    // The ID type chosen in the picker changes only the message shown when an
                    // image is missing. Both branches require sources on ApplicantImageOne and
                    // ApplicantImageTwo and submit both through SignAndSubmitDocumentWithImages.
                    string Type = viewModel.Id1_Selected;
                    if (Type == "Perm. Resident Card" || Type == "Passport")
                    {
                        // A source is set only when a capture returns a photo, so non-null sources
                        // on both controls mean two photos were taken at some point.
                        if (ApplicantImageOne.Source != null && ApplicantImageTwo.Source != null)
                        {
                            userInput = await DisplayPromptAsync("Mandatory",
                                "Enter Name",
                                       "OK", "Cancel",
                                       placeholder: "Enter input here",
                                        maxLength: -1,
                                       initialValue: string.Empty);
                            if (!string.IsNullOrEmpty(userInput) && !string.IsNullOrWhiteSpace(userInput))
                            {
                                documentSelected.Note = userInput;
                                SignButton.IsVisible = false;
                                var result = await viewModel.SignAndSubmitDocumentWithImages(documentSelected, ApplicantImageOne, ApplicantImageTwo);
                                if (result?.HasErrors != false)
                                {
                                    SignButton.IsVisible = true;
                                    return;
                                }
                                SignButton.IsVisible = false;
                                ApplicantSignatureLabel.IsVisible = true;
                                ApplicantSignatureValue.IsVisible = true;
                                ApplicantSignatureValue.Text = userInput;
                                ApplicantSignatureDateLabel.IsVisible = true;
                                ApplicantSignatureDateValue.IsVisible = true;
                                ApplicantSignatureDateValue.Text = DateTime.Now.ToShortDateString();
                                await DisplayAlert("Information", "Document Signed Successfully", "OK");
                            }
                            else
                            {
                                await DisplayAlert("Information", "Please Enter Name", "OK");
                            }
                        }
                        else
                        {
                            await DisplayAlert("Information", "Please upload 2 Photos as per Document.", "OK");
                        }
                    }                  
                    else
                    {
                        // For other ID types the second image comes from the second camera button,
                        // so the alert below asks for both separate captures.
                        if (ApplicantImageOne.Source != null && ApplicantImageTwo.Source != null)
                        {
                            userInput = await DisplayPromptAsync("Mandatory",
                                "Enter Name",
                                       "OK", "Cancel",
                                       placeholder: "Enter input here",
                                        maxLength: -1,
                                       initialValue: string.Empty);
                            if (!string.IsNullOrEmpty(userInput) && !string.IsNullOrWhiteSpace(userInput))
                            {
                                documentSelected.Note = userInput;
                                SignButton.IsVisible = false;
                                var result = await viewModel.SignAndSubmitDocumentWithImages(documentSelected, ApplicantImageOne, ApplicantImageTwo);
                                if (result?.HasErrors != false)
                                {
                                    SignButton.IsVisible = true;
                                    return;
                                }
                                SignButton.IsVisible = false;
                                ApplicantSignatureLabel.IsVisible = true;
                                ApplicantSignatureValue.IsVisible = true;
                                ApplicantSignatureValue.Text = userInput;
                                ApplicantSignatureDateLabel.IsVisible = true;
                                ApplicantSignatureDateValue.IsVisible = true;
                                ApplicantSignatureDateValue.Text = DateTime.Now.ToShortDateString();
                                await DisplayAlert("Information", "Document Signed Successfully", "OK");
                            }
                            else
                            {
                                await DisplayAlert("Information", "Please Enter Name", "OK");
                            }
                        }
                        else
                        {
                            await DisplayAlert("Information", "Enter Both ID Details.", "OK");
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Handles the second camera button, which the first handler turns green for single-photo
        /// ID types. A cancelled capture returns null and changes nothing, so the user can try
        /// again.
        /// </summary>
        private async void TakePhotoButton_Clicked2(object sender, EventArgs e)
        {
            ApplicantImageTwo.IsVisible = true;
            try
            {
                // Uses the same capture options as every other capture on this page: rear camera,
                // small photo size, and a copy saved to the device album under the Xamarin
                // directory.
                var options = new Plugin.Media.Abstractions.StoreCameraMediaOptions
                {
                    DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Rear,
                    Directory = "Xamarin",
                    SaveToAlbum = true,
                    PhotoSize = Plugin.Media.Abstractions.PhotoSize.Small,
                };

                var photo = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(options);

                if (photo != null)
                {
                    // FromStream takes a factory, so the Image opens a stream from the captured
                    // file when it loads instead of this handler holding one open.
                    ApplicantImageTwo.Source = ImageSource.FromStream(() =>
                    {
                        return photo.GetStream();
                    });
                    // Locking the second picker and camera keeps the second image fixed until the
                    // sign handler uploads it.
                    IDPICKER2.IsEnabled = false;
                    CameraButton2.BackgroundColor = Color.Gray;
                    CameraButton2.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "Ok");
            }
        }
        /// <summary>
        /// Handles the first camera button. For "Perm. Resident Card" and "Passport" one tap takes
        /// the front and then the back. For any other type, or no type, it takes one photo and
        /// leaves the second to TakePhotoButton_Clicked2.
        /// </summary>
        private async void TakePhotoButton_Clicked(object sender, EventArgs e)
        {
            string Type = viewModel.Id1_Selected;
            if (!string.IsNullOrEmpty(Type) && Type == "Perm. Resident Card")
            {
                await DisplayAlert("Information", "You have to Upload 2 Photos, Front and Back of the Card.", "OK");
                // Both image controls are shown before capture, so both slots are visible even if
                // a capture is cancelled.
                ApplicantImageOne.IsVisible = true;
                ApplicantImageTwo.IsVisible = true;

                // Taking 1st Image 
                try
                {
                    var options = new Plugin.Media.Abstractions.StoreCameraMediaOptions
                    {
                        DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Rear,
                        Directory = "Xamarin",
                        SaveToAlbum = true,
                        PhotoSize = Plugin.Media.Abstractions.PhotoSize.Small,
                    };

                    var photo = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(options);

                    if (photo != null)
                    {
                        ApplicantImageOne.Source = ImageSource.FromStream(() =>
                        {
                            return photo.GetStream();
                        });
                    }
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Error", ex.Message, "Ok");
                }

                // This prompt appears even when the first capture was cancelled or threw, so the
                // second capture always follows the first.
                await DisplayAlert("Information", "Please Take 2nd Photo", "OK");

                // Taking 2nd Image
                try
                {
                    var options = new Plugin.Media.Abstractions.StoreCameraMediaOptions
                    {
                        DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Rear,
                        Directory = "Xamarin",
                        SaveToAlbum = true,
                        PhotoSize = Plugin.Media.Abstractions.PhotoSize.Small,
                    };

                    var photo = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(options);

                    if (photo != null)
                    {
                        ApplicantImageTwo.Source = ImageSource.FromStream(() =>
                        {
                            return photo.GetStream();
                        });
                        // The ID type picker and camera are locked only when both photos are
                        // there. If either is cancelled, the user can retry the whole pair.
                        if (ApplicantImageOne.Source != null)
                        {
                            IDPICKER.IsEnabled = false;
                            CameraButton.BackgroundColor = Color.Gray;
                            CameraButton.IsEnabled = false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Error", ex.Message, "Ok");
                }
            }
            else if (!string.IsNullOrEmpty(Type) && Type == "Passport")
            {
                // Same two-step sequence as the resident card branch, with the same lock once both
                // images have a source.
                await DisplayAlert("Information", "You have to Upload 2 Photos, Front and Back of the Card.", "OK");
                ApplicantImageOne.IsVisible = true;
                ApplicantImageTwo.IsVisible = true;

                // Taking 1st Image 
                try
                {
                    var options = new Plugin.Media.Abstractions.StoreCameraMediaOptions
                    {
                        DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Rear,
                        Directory = "Xamarin",
                        SaveToAlbum = true,
                        PhotoSize = Plugin.Media.Abstractions.PhotoSize.Small,
                    };

                    var photo = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(options);

                    if (photo != null)
                    {
                        ApplicantImageOne.Source = ImageSource.FromStream(() =>
                        {
                            return photo.GetStream();
                        });
                    }
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Error", ex.Message, "Ok");
                }

                await DisplayAlert("Information", "Please Take 2nd Photo", "OK");

                // Taking 2nd Image
                try
                {
                    var options = new Plugin.Media.Abstractions.StoreCameraMediaOptions
                    {
                        DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Rear,
                        Directory = "Xamarin",
                        SaveToAlbum = true,
                        PhotoSize = Plugin.Media.Abstractions.PhotoSize.Small,
                    };

                    var photo = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(options);

                    if (photo != null)
                    {
                        ApplicantImageTwo.Source = ImageSource.FromStream(() =>
                        {
                            return photo.GetStream();
                        });
                        if (ApplicantImageOne.Source != null)
                        {
                            IDPICKER.IsEnabled = false;
                            CameraButton.BackgroundColor = Color.Gray;
                            CameraButton.IsEnabled = false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Error", ex.Message, "Ok");
                }
            }
            else
            {
                // The single-photo path, also taken when no ID type is selected, because Type is
                // then empty.
                ApplicantImageOne.IsVisible = true;

                // Taking Only One Image
                try
                {
                    var options = new Plugin.Media.Abstractions.StoreCameraMediaOptions
                    {
                        DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Rear,
                        Directory = "Xamarin",
                        SaveToAlbum = true,
                        PhotoSize = Plugin.Media.Abstractions.PhotoSize.Small,
                    };

                    var photo = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(options);

                    if (photo != null)
                    {
                        ApplicantImageOne.Source = ImageSource.FromStream(() =>
                        {
                            return photo.GetStream();
                        });
                        // Locks the ID type and first camera, enables the second picker and turns
                        // CameraButton2 green to point the user to the second capture.
                        IDPICKER.IsEnabled = false;
                        IDPICKER2.IsEnabled = true;
                        CameraButton.BackgroundColor = Color.Gray;
                        CameraButton2.BackgroundColor = Color.Green;
                        CameraButton.IsEnabled = false;
                    }
                    }
                catch (Exception ex)
                {
                    await DisplayAlert("Error", ex.Message, "Ok");
                }
            }
        }
        /// <summary>
        /// Rewrites numeric entries as the user types. For example, "007" becomes "7", "1.50"
        /// becomes "1.5", and empty, negative or non-numeric text becomes "0". Writing entry.Text
        /// raises TextChanged again, and that settles because the new text parses back to itself.
        /// </summary>
        private void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;

            if (double.TryParse(entry.Text, out double value) && value >= 0)
            {
                entry.Text = value.ToString();
            }
            else
            {
                entry.Text = "0";
            }
        }
        /// <summary>
        /// Runs when the field loses focus. The view model checks the bound value; this handler
        /// only shows the alert, which is not awaited, so the handler returns at once.
        /// </summary>
        private void W4FORMEitherZeroOrMultipleOf2000Command(object sender, FocusEventArgs e)
        {
            var isValid = viewModel.W4FORMEitherZeroOrMultipleOf2000();
            if (!isValid)
            {
                DisplayAlert("Information", "Can only enter Zero or multiple of 2000.", "OK");
            }
        }
        /// <summary>
        /// Same focus-loss pattern as the 2000 check, with 500 as the step.
        /// </summary>
        private void W4FORMEitherZeroOrMultipleOf500Command(object sender, FocusEventArgs e)
        {
            var isValid = viewModel.W4FORMEitherZeroOrMultipleOf500();
            if (!isValid)
            {
                DisplayAlert("Information", "Can only enter Zero or multiple of 500.", "OK");
            }
        }
        /// <summary>
        /// Reformats the SSN as digits are typed by removing every non-digit and regrouping 3-2-4.
        /// For example, "123456789" gives "123-45-6789" and "1234" gives "123-4". The last group
        /// takes at most four digits, so anything past nine digits is dropped.
        /// </summary>
        private void OnSSNTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;
            string Text = entry.Text;

            if (Text.Length > 0)
            {
                Text = new string(Text.Where(char.IsDigit).ToArray());

                if (Text.Length > 5)
                {
                    Text = Text.Substring(0, 3) + "-" + Text.Substring(3, 2) + "-" + Text.Substring(5, Math.Min(4, Text.Length - 5));
                }
                else if (Text.Length > 3)
                {
                    Text = Text.Substring(0, 3) + "-" + Text.Substring(3);
                }
            }
            // This write raises TextChanged again. The formatted text strips to the same digits
            // and formats the same way, so the loop stops after one pass.
            entry.Text = Text;
        }
        /// <summary>
        /// The view model returns a message when the value is out of range. Only whether it is
        /// empty is used; the alert always shows this fixed rule text.
        /// </summary>
        private void MEWEC_PersonalExemptionCommand(object sender, FocusEventArgs e)
        {
            var Message = viewModel.MEWEC_PersonalExemptionCommand();
            if (!string.IsNullOrEmpty(Message))
            {
                DisplayAlert("Information", "Can only enter 1 or 2.", "OK");
            }
        }
        /// <summary>
        /// Same emptiness check as the personal exemption handler, with its own fixed rule text.
        /// </summary>
        private void MEWEC_MarriedExemptionSpouseCommand(object sender, FocusEventArgs e)
        {
            var Message = viewModel.MEWEC_MarriedExemptionSpouseCommand();
            if (!string.IsNullOrEmpty(Message))
            {
                DisplayAlert("Information", "Can only enter 4 or 5.", "OK");
            }
        }
        /// <summary>
        /// Same pattern again, for the dependents count.
        /// </summary>
        private void MEWEC_QualifiedDependentsCommand(object sender, FocusEventArgs e)
        {
            var Message = viewModel.MEWEC_QualifiedDependentsCommand();
            if (!string.IsNullOrEmpty(Message))
            {
                DisplayAlert("Information", "Can only enter Number", "OK");
            }
        }
        /// <summary>
        /// Reformats the phone number as digits are typed, grouping 3-3-4. For example,
        /// "5551234567" gives "555-123-4567" and "55512" gives "555-12". Digits past ten are
        /// dropped, and the rewrite settles the same way as the SSN handler.
        /// </summary>
        private void Phone_TextChanged(object sender, TextChangedEventArgs e)
        {
            Entry entry = (Entry)sender;
            string Text = entry.Text;

            if (Text.Length > 0)
            {
                Text = new string(Text.Where(char.IsDigit).ToArray());

                if (Text.Length > 6)
                {
                    Text = Text.Substring(0, 3) + "-" + Text.Substring(3, 3) + "-" + Text.Substring(6, Math.Min(4, Text.Length - 6));
                }
                else if (Text.Length > 3)
                {
                    Text = Text.Substring(0, 3) + "-" + Text.Substring(3);
                }
            }
            entry.Text = Text;
        }
        private void ZipCodeApplicantUnFocused(object sender, FocusEventArgs e)
        {
            // Checks the applicant's zip code on focus loss. The three zip handlers differ only in
            // which view model check they call; each shows the same fixed message whenever that
            // check returns text.
            var Message = viewModel.ZipCodeApplicantUnfocusedCommand();
            if (!string.IsNullOrEmpty(Message))
            {
                DisplayAlert("Information", "Zip Code should be 5 digits.", "OK");
            }
        }
        private void ZipCodePreparerUnFocused(object sender, FocusEventArgs e)
        {
            // Same check for the preparer's zip code.
            var Message = viewModel.ZipCodePreparerUnfocusedCommand();
            if (!string.IsNullOrEmpty(Message))
            {
                DisplayAlert("Information", "Zip Code should be 5 digits.", "OK");
            }
        }
        private void ZipCodeEmergencyUnFocused(object sender, FocusEventArgs e)
        {
            // Same check for the emergency contact's zip code.
            var Message = viewModel.ZipCodeEmergencyUnfocusedCommand();
            if (!string.IsNullOrEmpty(Message))
            {
                DisplayAlert("Information", "Zip Code should be 5 digits.", "OK");
            }
        }
    }
}
