/*
 * Lets the user choose a zip archive and a destination folder, then unpacks the archive into a
 * temp subfolder of the destination. Zip files found inside go to a DATA subfolder, and backup.ini
 * goes to the destination root. The source path lives in sourceZipFile, while the destination
 * lives only in lb_UnzipLocation's Content. Both are written to ES601-HEMS.xml after a successful
 * extraction and read back when the window is constructed. doUnzipFile reports success as a bool,
 * and the click handlers turn that into a message box.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using System.IO.Compression;
using System.Xml;

namespace ES601_HEMS_Unzip
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Holds the raw archive path, because the label shows underscores doubled. It stays null
        /// until a file is picked or settings are read.
        /// </summary>
        private string sourceZipFile;
        public MainWindow()
        {
            InitializeComponent();

            // Must follow InitializeComponent, because readSettings writes into the labels.
            readSettings();
        }


        /* Display text with underscore on Label control
        This because Label control will try to interpret an "Underscore" as when you want an Access custom keys 
        */
        void displayUnderscoreOnLabelControl(System.Windows.Controls.Label control, string text)
        {
            // A label would treat a single underscore as an access-key marker, so "a_b.zip" is
            // shown by setting "a__b.zip".
            control.Content = text.Replace("_", "__");
        }

        private void tb_UnzipFile_Click(object sender, RoutedEventArgs e)
        {
            // Same flow as btn_UnzipFil_Click, except that the application keeps running
            // afterwards.
            if (doUnzipFile())
                System.Windows.MessageBox.Show("File has been unzipped successfully!", "UNZIP");
            else
                System.Windows.MessageBox.Show("Failed to unzip file!", "UNZIP ERROE");
        }

        private void btn_About_Click(object sender, RoutedEventArgs e)
        {
            // The about box is disposed as soon as its modal dialog closes.
            using (AboutBox box = new AboutBox())
            {
                box.ShowDialog();
            }
        }

        private void btn_SourceFileLocation_Click(object sender, RoutedEventArgs e)
        {
            // Before any file is chosen, this falls back to the label text, which may be the "C:\"
            // default.
            string file = locateFilePath(sourceZipFile ?? lb_SourceFileLocation.Content.ToString(), "Zip Files (*.zip)|*.zip");
            if (file != null)
            {
                displayUnderscoreOnLabelControl(lb_SourceFileLocation, file);
                sourceZipFile = file; // Prevents any errors arising from the "Underscore" being used for (Cancel) as in "_Cancel"
            }
        }

        private void btn_UnzipFileLocation_Click(object sender, RoutedEventArgs e)
        {
            string folder = selectFolder(lb_UnzipLocation.Content.ToString());
            if (folder != null)
            {
                lb_UnzipLocation.Content = folder;
            }
        }

        private void btn_UnzipFil_Click(object sender, RoutedEventArgs e)
        {
            // Whether extraction succeeded or failed, the application shuts down with exit code 9
            // after the message.
            if (doUnzipFile())
                System.Windows.MessageBox.Show("File has been unzipped successfully!", "UNZIP");
            else
                System.Windows.MessageBox.Show("Failed to unzip file!", "UNZIP ERROE");


            // Terminate Application
            System.Windows.Application.Current.Shutdown(9);
        }
        /* Save and Load Settings
         */

        private void saveSettings()
        {
            // Write Settings "Last Used" to an xml File
            using (XmlWriter writer = XmlWriter.Create("ES601-HEMS.xml"))
            {
                // Produces a single FilePath element holding SourceFile and Destination. The
                // relative name puts the file in the working directory, and each save overwrites
                // it.
                writer.WriteStartDocument();
                writer.WriteStartElement("FilePath");
                writer.WriteElementString("SourceFile", sourceZipFile);
                writer.WriteElementString("Destination", lb_UnzipLocation.Content.ToString());
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
        }

        private void readSettings()
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, loading never fetches external DTDs or entities.
                doc.XmlResolver = null;
                doc.Load("ES601-HEMS.xml");
                XmlNodeList configurations = doc.GetElementsByTagName("FilePath");


                // If several FilePath elements exist, the last one's values win.
                foreach (XmlNode config in configurations)
                {
                    sourceZipFile = config.SelectSingleNode("SourceFile").InnerText;
                    displayUnderscoreOnLabelControl(lb_SourceFileLocation, sourceZipFile);
                    lb_UnzipLocation.Content = config.SelectSingleNode("Destination").InnerText;
                }
            }
            catch (FileNotFoundException)
            {
                // Catch exception if the settings file does not exist.
                lb_SourceFileLocation.Content=@"C:\";
                // Only a missing settings file sets both labels to C:\, and sourceZipFile stays
                // null. Unreadable or malformed XML leaves the designer defaults.
                lb_UnzipLocation.Content = @"C:\";
            }
            catch (IOException)
            {
            }
            catch (XmlException)
            {
            }
        }

        // Select Folder Path/Directory from Select Folder lookup
        string selectFolder(string folder)
        {
            string selectedFolder = null;
            FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            if (folder != null)
            {
                // Reset clears earlier dialog state so the dialog opens at the given folder.
                folderBrowserDialog.Reset();
                folderBrowserDialog.SelectedPath = folder;
            }
            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                selectedFolder = folderBrowserDialog.SelectedPath;
            }

            return selectedFolder;
        }

        string locateFilePath(string directory, string filter)
        {
            System.Windows.Forms.OpenFileDialog openFileDialog1 = new System.Windows.Forms.OpenFileDialog();

            openFileDialog1.Title = "Select the Backup Zip File";
            openFileDialog1.Filter = filter;
            // For "D:\backups\a.zip" the dialog opens in D:\backups with a.zip prefilled.
            openFileDialog1.InitialDirectory =Path.GetDirectoryName(directory);
            openFileDialog1.FileName = Path.GetFileName(directory);
            if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                return openFileDialog1.FileName;
            }
            return null;
        }
        /// <summary>
        /// Delete all Zip file inside the specified directory, except the source zip file
        /// </summary>
        /// <param name="directory"></param>
        private void deleteAllZipFiles(string directory)
        {
            string[] files = Directory.GetFiles(directory, "*.zip");
            // Full paths are compared case-insensitively, so the source archive survives even when
            // it sits in the destination. For example, "d:\x\A.zip" matches "D:\X\a.zip".
            string sourceFullPath = Path.GetFullPath(sourceZipFile);
            Array.ForEach(files, path => {
                if (!string.Equals(Path.GetFullPath(path), sourceFullPath, StringComparison.OrdinalIgnoreCase))
                    File.Delete(path);
            });
        }

        private bool doUnzipFile()
        {
            string tempFolder, dirData;
            try
            {
                // Creat Temp folder
                tempFolder = lb_UnzipLocation.Content.ToString() + @"\temp";
                // Stale temp content is removed first, because ExtractToDirectory throws an
                // IOException if a target file already exists.
                if (Directory.Exists(tempFolder))
                {
                    Directory.Delete(tempFolder, true);
                }

                Directory.CreateDirectory(tempFolder);


                // Unzip the Zip File
                ZipFile.ExtractToDirectory(sourceZipFile, tempFolder);

                // Settings are saved only once extraction has succeeded, so a failed archive never
                // becomes the remembered path.
                saveSettings();


                // Create Data Directory
                dirData = lb_UnzipLocation.Content.ToString() + @"\DATA";
                if (!Directory.Exists(dirData))
                    Directory.CreateDirectory(dirData);

                // Delete zip file in destination path
                deleteAllZipFiles(Path.GetDirectoryName(dirData));

                // Move the zip files to the DATA folder
                string[] myArray = Directory.GetFiles(tempFolder, "*.zip");
                Array.ForEach(myArray, (file) => {
                    string _NewfileName =  dirData + Path.DirectorySeparatorChar + System.IO.Path.GetFileName(file);
                    // A file with the same name already in DATA is kept, and the extracted copy is
                    // dropped instead.
                    if (File.Exists(_NewfileName))
                    {
                        File.Delete(file);  // Delete original so it does no interfare the next time
                        return;
                    }

                    File.Move(file,_NewfileName);
                });
                // Move the backup.ini back to the Destination location
                string iniFile = tempFolder + Path.DirectorySeparatorChar + "backup.ini";
                string iniFileDestination = lb_UnzipLocation.Content.ToString() + Path.DirectorySeparatorChar + "backup.ini";
                if (File.Exists(iniFileDestination))
                    File.Delete(iniFileDestination);
                // If the archive had no backup.ini, this throws FileNotFoundException and the
                // method returns false. By then the earlier deletions and moves have already
                // happened.
                File.Move(iniFile, iniFileDestination);

                // Removes the temp folder and anything left in it, including non-zip entries from
                // the archive.
                Directory.Delete(tempFolder, true);

                return true;
            }
            catch (DirectoryNotFoundException)
            { }
            catch (FileNotFoundException)
            { }
            catch (UnauthorizedAccessException) { }
            catch (InvalidDataException) { }
            catch (ArgumentException) { }
            catch (IOException) { }

            // Only the listed exception types are turned into false; any other exception
            // propagates to the click handler.
            return false;
        }
    }

}
