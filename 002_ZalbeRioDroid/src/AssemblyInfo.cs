using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security;
using Android;
using Android.App;
using Android.Runtime;
using Xamarin.Essentials;

// Information about this assembly is defined by the following attributes.
// Change them to the values specific to your project.

[assembly: AssemblyTitle("ZalbeRio.Android")]

// The assembly version has the format {Major}.{Minor}.{Build}.{Revision}.
// The form "{Major}.{Minor}.*" will automatically update the build and revision,
// and "{Major}.{Minor}.{Build}.*" will update just the revision.
[assembly: AssemblyVersion("1.0.0.0")]

[assembly: UsesPermission(Android.Manifest.Permission.AccessNetworkState)]
[assembly: UsesPermission(Android.Manifest.Permission.Internet)]
[assembly: UsesPermission(Android.Manifest.Permission.ReadPhoneState)]
[assembly: UsesPermission(Android.Manifest.Permission.VibrateSystem)]
[assembly: UsesPermission(Android.Manifest.Permission.LocationHardware)]
[assembly: UsesPermission(Android.Manifest.Permission.AccessLocationExtraCommands)]
[assembly: UsesPermission(Android.Manifest.Permission.AccessFineLocation)]
[assembly: UsesPermission(Android.Manifest.Permission.AccessCoarseLocation)]

[assembly: UsesPermission(Android.Manifest.Permission.Vibrate)]
[assembly: UsesPermission(Android.Manifest.Permission.WakeLock)]
[assembly: UsesPermission(Android.Manifest.Permission.InternetService)]
[assembly: UsesPermission(Android.Manifest.Permission.FlashlightService)]

[assembly: UsesPermission(Android.Manifest.Permission.ReadExternalStorage)]
[assembly: UsesPermission(Android.Manifest.Permission.WriteExternalStorage)]
[assembly: UsesPermission(Android.Manifest.Permission.BindNfcService)]
[assembly: UsesFeature("android.hardware.nfc", Required=false)]
[assembly: UsesFeature("android.hardware.nfc.hce", Required=false)]

//for bluetooth
[assembly: UsesFeature("android.hardware.bluetooth", Required=false)]
[assembly: UsesPermission("android.permission.BLUETOOTH")]
[assembly: UsesPermission("android.permission.BLUETOOTH_ADMIN")]
[assembly: UsesPermission("android.permission.COARSE_LOCATION")]
[assembly: UsesPermission("android.permission.ACCESS_COARSE_LOCATION")]

[assembly: MetaData("xamarin.essentials.fileProvider.authority", Resource = "@string/xamarin_essentials_fileprovider_file_paths")]
[assembly: UsesPermission(Name = Android.Manifest.Permission.ReadExternalStorage, MaxSdkVersion = 32)]
[assembly: UsesPermission(Name = Android.Manifest.Permission.ManageExternalStorage)]
[assembly: UsesFeature("android.hardware.camera", Required = true)]
[assembly: UsesFeature("android.hardware.telephony", Required = false)]
[assembly: UsesFeature("android.hardware.flash", Required = false)]
[assembly: UsesFeature("android.hardware.NFC", Required = false)]

[assembly: UsesPermission(Manifest.Permission.Camera)]
