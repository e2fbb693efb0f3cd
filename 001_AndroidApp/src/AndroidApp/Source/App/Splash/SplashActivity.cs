/*
 * Launcher entry point that, being NoHistory, leaves no back-stack entry and opens the login
 * screen each time it resumes.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using AndroidX.AppCompat.App;

namespace AndroidApp.Source.App.Splash
{
    [Activity(Theme = "@style/AppTheme.Splash", MainLauncher = true, Icon = "@mipmap/ic_launcher", RoundIcon = "@mipmap/ic_launcher_round", NoHistory = true, ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashActivity : AppCompatActivity
    {
        protected override void OnResume()
        {
            base.OnResume();

            StartActivity(new Intent(Android.App.Application.Context, typeof(Login.LoginActivity)));
        }
    }
}
