/*
 * Start of the image-edit program (Windows only):
 *   ImageEditApp <original image> <edit image> [NormalMode|SDi|SDFi]
 * Loads the string dictionary of the user's language, opens the edit window and returns
 * ImageEditConfigModel.Handle.AppExitCode as the exit code.
 */
using System;
using System.Globalization;
using System.Windows;
using DataModule;
using ImageEditViewModule.Config;
using ImageEditViewModule.ViewModel;
using LanguageModule;

namespace ImageEditApp
{
    public class App : Application
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: ImageEditApp <original image> <edit image> [NormalMode|SDi|SDFi]");
                return 1;
            }

            ProgramMode mode = args.Length > 2 ? (ProgramMode)Enum.Parse(typeof(ProgramMode), args[2], true) : ProgramMode.NormalMode;
            ImageEditConfigModel.Handle.CurrentMode = mode;

            var app = new App { ShutdownMode = ShutdownMode.OnMainWindowClose };
            app.Resources.MergedDictionaries.Add(new ResourceDictionary
            {
                Source = new Uri("pack://application:,,,/ResourceModule;component/CursorIcons.xaml")
            });
            LanguageType language = CultureInfo.CurrentUICulture.Name == "ko-KR" ? LanguageType.ko_KR : LanguageType.en_US;
            LanguageManager.Handle.SetLanguage(app.Windows, app.Resources, language);

            var viewModel = new ImageEditViewModel(args[0], args[1], mode, mode == ProgramMode.SDFi);
            var window = new ImageEditWindow(viewModel);
            app.Run(window);
            return (int)ImageEditConfigModel.Handle.AppExitCode;
        }
    }
}
