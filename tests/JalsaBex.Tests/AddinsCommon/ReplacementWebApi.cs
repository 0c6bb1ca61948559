/*
 * Runs the replacement Web API as a separate dotnet process for tests and points a TestAddin at
 * it. StartAsync launches the built server on port 0, reads its output until it reports its
 * address, and can activate the seeded hub's subscription through a test route. SignInAsync
 * performs the add-in's interactive login, with an HttpClient following the login URL.
 * SelectProjectAsync then fills Selection with the seeded hub and project, and Contexts builds API
 * contexts from that same selection. Dispose stops the process if it is still running.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Win32;
using PriraTix.JalsaBex.Addins.Common.Authentication;
using PriraTix.JalsaBex.Addins.Common.Providers;
using PriraTix.JalsaBex.Addins.Common.Utils;

namespace JalsaBex.Tests.AddinsCommon
{
    /// <summary>
    /// The replacement of the JalsaBex Web API (stubs/JalsaBex.WebApi) started on a free loopback port, with an add-in pointed at it.
    /// </summary>
    internal sealed class ReplacementWebApi : IDisposable
    {
        /// <summary>
        /// Ids of the hub and project the replacement seeds, looked up by SelectProjectAsync.
        /// </summary>
        public const string Hub = "jalsabex-demo";
        public const int ProjectId = 10;

        private readonly Process process;

        private ReplacementWebApi(Process process, string baseUrl)
        {
            this.process = process;
            BaseUrl = baseUrl;
            Addin = new TestAddin(baseUrl);
            // Contexts reads the same Selection instance, so it follows whatever
            // SelectProjectAsync sets.
            Contexts = new ApiContextFactory(Selection);
        }

        public string BaseUrl { get; }
        public TestAddin Addin { get; }
        public HttpClient Browser { get; } = new HttpClient();
        public CurrentProjectAndHubContextProvider Selection { get; } = new CurrentProjectAndHubContextProvider();
        public ApiContextFactory Contexts { get; }

        /// <summary>Starts the replacement, and activates its hub's subscription unless <paramref name="paid"/> is false.</summary>
        public static async Task<ReplacementWebApi> StartAsync(bool paid = true)
        {
            // With port 0 the server picks any free port, which is why its output is parsed for
            // the real address.
            var start = new ProcessStartInfo("dotnet", $"\"{FindServer()}\" --port 0")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            var process = Process.Start(start);
            string line;
            // Output lines before the listening line are skipped. A null line means the output
            // ended without the server ever listening.
            while ((line = await process.StandardOutput.ReadLineAsync()) != null && !line.StartsWith("Now listening on: "))
            {
            }

            if (line == null)
            {
                // Standard error is read to the end only in this failure path, so its text can
                // explain why the start failed.
                throw new InvalidOperationException("The replacement Web API did not start: " + await process.StandardError.ReadToEndAsync());
            }

            // From here on, standard error is drained in the background, so unread error output
            // cannot pile up.
            process.BeginErrorReadLine();
            var api = new ReplacementWebApi(process, line.Substring("Now listening on: ".Length).TrimEnd('/') + "/");
            if (paid)
            {
                (await api.Browser.PostAsync(api.BaseUrl + $"_test/hubs/{Hub}/subscription", null)).EnsureSuccessStatusCode();
            }

            return api;
        }

        /// <summary>Signs in as LoginViewModel does, the test standing in for the browser the add-in opens.</summary>
        public async Task SignInAsync()
        {
            // The Mono.Runtime type exists only under Mono, so this branch is skipped on other
            // runtimes.
            if (Type.GetType("Mono.Runtime") != null)
            {
                // Mono's HttpListener lacks the TimeoutManager the default listener sets: take the add-in's other listener, as its registry setting allows.
                using (var key = Registry.CurrentUser.CreateSubKey(@"Software\PriraTix\JalsaBex"))
                {
                    key.SetValue("NetworkListener", "TcpListener");
                }
            }

            var environment = Addin.Configuration.ActiveEnvironment;
            using (var identityClient = new LoginIdentityClient(environment.BaseIdentityServerAddress, new NetworkListenerFactory(), Addin.Configuration))
            {
                var loginUrl = await identityClient.StartLoginAsync();
                // The wait for the login result starts before the login URL is fetched, so the
                // redirect back to the add-in's listener is already awaited when it arrives.
                var login = identityClient.CompleteLoginAsync();
                (await Browser.GetAsync(loginUrl)).EnsureSuccessStatusCode();
                var result = await login;
                if (result.IsError)
                {
                    throw new InvalidOperationException(result.Error);
                }

                // Stores the result under the active environment's interactive storage key, the
                // key an interactive sign-in uses.
                Addin.CredentialCache.Set(result, CredentialStorage.GetInteractiveCredentialStorageKey(environment.UniqueId));
            }
        }

        /// <summary>Signs in, then picks the seeded hub and project as the panel's hub and project lists do.</summary>
        public async Task SelectProjectAsync()
        {
            await SignInAsync();
            // Single throws if the seeded hub or project is missing or appears twice, which fails
            // the test at this step.
            Selection.SetSelectedHub((await Addin.Client.GetHubList()).Single(h => h.Id == Hub));
            Selection.SetSelectedProject((await Addin.Client.GetProjects(Hub)).Single(p => p.Id == ProjectId));
        }

        private static string FindServer()
        {
            var directory = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Walks up from the test binaries to the folder that holds JalsaBex.sln.
            while (directory != null && !File.Exists(Path.Combine(directory.FullName, "JalsaBex.sln")))
            {
                directory = directory.Parent;
            }

            // If no such folder is found, the search falls back to the current directory.
            var bin = new DirectoryInfo(Path.Combine(directory?.FullName ?? ".", "stubs", "JalsaBex.WebApi", "bin"));
            // With several builds present, the most recently written JalsaBex.WebApi.dll is used.
            // If none exists, First throws.
            return bin.Exists
                       ? bin.GetFiles("JalsaBex.WebApi.dll", SearchOption.AllDirectories).OrderByDescending(f => f.LastWriteTimeUtc).First().FullName
                       : throw new FileNotFoundException("Build stubs/JalsaBex.WebApi first.");
        }

        public void Dispose()
        {
            Browser.Dispose();
            // The server is killed only if it has not already exited.
            if (!process.HasExited)
            {
                process.Kill();
            }

            process.Dispose();
        }
    }
}
