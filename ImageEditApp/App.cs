/*
 * Start of the image-edit program (Windows only):
 *   ImageEditApp <original image> <edit image> [NormalMode|SDi|SDFi [PixelSpacing] [SDFiCall]]
 * PixelSpacing says the image has pixel spacing (measurement can be offered); SDFiCall makes the
 * SDFi save ask only whether to save. Loads the string dictionary of the user's language, opens the edit
 * window and returns ImageEditConfigModel.Handle.AppExitCode as the exit code, or ErrorExitCode.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using DataModule;
using ImageEditViewModule.Config;
using ImageEditViewModule.ViewModel;
using LanguageModule;

namespace ImageEditApp
{
    public class App : Application
    {
        /// <summary>
        /// Exit code of a wrong start, outside the ExitCodeType values 0-2.
        /// </summary>
        public const int ErrorExitCode = 3;

        [STAThread]
        public static int Main(string[] args)
        {
            ProgramMode mode = ProgramMode.NormalMode;
            if (args.Length < 2 || (args.Length > 2 && !(Enum.TryParse(args[2], true, out mode) && Enum.IsDefined(mode))))
            {
                Console.Error.WriteLine("usage: ImageEditApp <original image> <edit image> [NormalMode|SDi|SDFi [PixelSpacing] [SDFiCall]]");
                return ErrorExitCode;
            }

            string originPath = Path.GetFullPath(args[0]);
            string editPath = Path.GetFullPath(args[1]);
            if (!File.Exists(editPath))
            {
                Console.Error.WriteLine("edit image not found: " + editPath);
                return ErrorExitCode;
            }

            ImageEditConfigModel.Handle.CurrentMode = mode;
            ImageEditConfigModel.Handle.PixelspacingExists = args.Skip(3).Contains("PixelSpacing", StringComparer.OrdinalIgnoreCase);
            bool isSDFiCall = args.Skip(3).Contains("SDFiCall", StringComparer.OrdinalIgnoreCase);

            var app = new App { ShutdownMode = ShutdownMode.OnMainWindowClose };
            app.Resources.MergedDictionaries.Add(new ResourceDictionary
            {
                Source = new Uri("pack://application:,,,/ResourceModule;component/CursorIcons.xaml")
            });
            LanguageType language = CultureInfo.CurrentUICulture.Name == "ko-KR" ? LanguageType.ko_KR : LanguageType.en_US;
            LanguageManager.Handle.SetLanguage(app.Windows, app.Resources, language);

            var viewModel = new ImageEditViewModel(originPath, editPath, mode, isSDFiCall);
            var window = new ImageEditWindow(viewModel);
            app.Run(window);
            return (int)ImageEditConfigModel.Handle.AppExitCode;
        }
    }
}
