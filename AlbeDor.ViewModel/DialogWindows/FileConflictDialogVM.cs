/*
 * Drives the dialog shown when a file already exists. Assigning FilePath proposes a name that
 * LCFileManager reports as unique in the same directory. The user then either replaces the file or
 * edits the proposed name, and the chosen action is exposed through FileConflictDialogResult with
 * DialogResult set to true. A rename is accepted only after the new name passes validity and
 * existence checks, and any failure is reported through ErrorMessage.
 */
using System.IO;
using System.Windows.Input;
using AlbeDor.Global;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;

namespace AlbeDor.ViewModel.DialogWindows
{

    public class FileConflictDialogVM : BaseDialogViewModel
    {
        private string? _filePath;
        private string? _newFileName;
        private readonly Command _replaceCommand;
        private readonly Command _renameCommand;
        private string? _errorMessage;
        private string? _fileExtension;

        public FileConflictDialogVM() 
        {
            _replaceCommand = new Command(OnReplace);
            _renameCommand = new Command(OnRename);
        }

        public ICommand ReplaceCommand => _replaceCommand;
        public ICommand RenameCommand => _renameCommand;


        /// <summary>
        /// Assign this before the dialog is used, because the setter derives NewFileName and
        /// FileExtension from it, and FileName and the rename checks all read it.
        /// </summary>
        public string? FilePath
        {
            get => _filePath;
            set 
            { 
                _filePath = value;
                // The suggestion is split so the user edits only the base name, while the
                // extension stays fixed and NewFileNameWithExtension appends it again.
                var fName = GetUniqueFileName();
                NewFileName = Path.GetFileNameWithoutExtension(fName);
                _fileExtension = Path.GetExtension(fName);
                NotifyPropertyChanged(nameof(FilePath));
                NotifyPropertyChanged(nameof(FileExtension));
            }
        }

        public string? FileName => Path.GetFileName(_filePath);

        public string? NewFileName
        {
            get => _newFileName;
            set
            {
                _newFileName = value;
                NotifyPropertyChanged(nameof(NewFileName));
            }
        }

        /// <summary>
        /// For example, NewFileName "scene2" with FileExtension ".obj" gives "scene2.obj", and a
        /// null name gives just the extension.
        /// </summary>
        public string? NewFileNameWithExtension => NewFileName + FileExtension;

        public string? FileExtension => _fileExtension;

        public string? ErrorMessage 
        {
            get => _errorMessage;
            set 
            {
                _errorMessage = value;
                NotifyPropertyChanged(nameof(ErrorMessage));
            }
        }

        public FileConflictDialogResults FileConflictDialogResult { get; private set; }


        string GetUniqueFileName() => LCFileManager.GetUniqueFileName(Path.GetDirectoryName(FilePath)!, FileName!);

        void OnReplace()
        {
            DialogResult = true;
            FileConflictDialogResult = FileConflictDialogResults.Replace;
        }


        void OnRename()
        {
            // On a failed check the dialog stays open and ErrorMessage already holds the reason;
            // the previous message is cleared only on success.
            if(!IsFileNameValid()) return;
            FileConflictDialogResult = FileConflictDialogResults.Rename;
            ErrorMessage = null;
            DialogResult = true;
        }



        /// <summary>
        /// The checks run in order: LCFileManager's name check first, then whether that name
        /// already exists in FilePath's directory, so only the first failure is reported.
        /// </summary>
        bool IsFileNameValid()
        {
            string neFileName = NewFileNameWithExtension!;
            if (!LCFileManager.IsFileNameValid(neFileName))
            {
                ErrorMessage = Resources.IncorectFileName;
                return false;
            }

            var filePath = Path.Combine(Path.GetDirectoryName(FilePath)!, neFileName);
            if (File.Exists(filePath))
            {
                ErrorMessage = Resources.FileAlreadyExists;
                return false;
            }

            return true;

        }

    }
}
