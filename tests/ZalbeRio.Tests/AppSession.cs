using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using ZalbeRio.Device;
using ZalbeRio.Server;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ZalbeRio.Tests
{
    /// <summary>
    /// A fresh server stand-in and a phone started from its launcher icon, as the device program
    /// does; Run drives the screen with the device's commands.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        public const string Password = "Password1!";

        private readonly WebApplication server;

        public Phone Phone { get; } = new Phone { EchoLog = false };

        public string Screen { get; private set; }

        /// <summary>The server stand-in's store, to see what a job left there.</summary>
        public Store Store => this.server.Services.GetRequiredService<Store>();

        public AppSession(bool withServer = true)
        {
            this.server = withServer ? ServerApp.Start() : null;
            this.Phone.Start();
            this.Screen = this.Phone.Run("show");
        }

        public string Run(params string[] lines)
        {
            foreach (var line in lines)
            {
                this.Screen = this.Phone.Run(line);
            }

            return this.Screen;
        }

        /// <summary>
        /// Signs in on the sign-in page that the start's version check opens.
        /// </summary>
        public string SignIn(string email)
        {
            return this.Run($"type Email \"{email}\"", $"type Password \"{Password}\"", "tap Sign in");
        }

        public void Dispose()
        {
            this.Phone.Dispose();
            this.server?.StopAsync().GetAwaiter().GetResult();
            (this.server as IDisposable)?.Dispose();
        }
    }
}
