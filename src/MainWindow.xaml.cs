using System;
using System.Collections.Concurrent;
using System.Linq;
using System.IO;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace DocFreq
{
    /// <summary>
    /// Логика взаимодействия для MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Разделитель строк в выдаче mystem.exe
        /// </summary>
        static string[] lineSeparators = new string[] { "}\n" };
        /// <summary>
        /// Разделитель вариантов разбора словоформ в выдаче mystem.exe
        /// </summary>
        static char[] variantSeparators = new char[] { '|', '?' };
        /// <summary>
        /// массив словарей для хранения статистики по L-формам
        /// </summary>
        ConcurrentDictionary<string, int>[] ResLx ;
        /// <summary>
        /// массив словарей для хранения статистики по L+M-формам
        /// </summary>
        ConcurrentDictionary<string, int>[] ResLm ;
        /// <summary>
        /// массив названий для метрик файлов
        /// </summary>
        string[] Names ;
        /// <summary>
        /// кол-во файлов для анализа
        /// </summary>
        int N;

        /// <summary>
        /// главное окно программы
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
        }
        /// <summary>
        /// процедура обработки нажимания кнопки запуска анализа массива текстов
        /// запускаем диалог выбора папки с анализируемыми документами
        /// вызываем процедуру анализа процедура для обработки массива документов
        /// выводим на форму число обработанных документов
        /// запускаем диалог для выбора папки сохранения статистики по массиву документов
        /// </summary>
        void button1_Click(object sender, RoutedEventArgs e)
        {
            FolderBrowserDialog fbd = new FolderBrowserDialog { Description = "Select Folder"};
            if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string[] files = Directory.GetFiles(fbd.SelectedPath, "*.txt", SearchOption.AllDirectories)
                    // The saved tables (default names below) are not documents, so a rerun leaves them out.
                    .Where(f => !new[] { "LX_res.txt", "LM_res.txt" }.Contains(Path.GetFileName(f), StringComparer.OrdinalIgnoreCase)).ToArray();
                msg1.Content = process_files(files);
                SaveFileDialog sd = new SaveFileDialog
                {
                    InitialDirectory = fbd.SelectedPath,
                    FileName = "LX_res.txt",
                    Title = "Save LX-file?"
                };
                if (sd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Passing false selects ResLx, the L-form table.
                    save_result(sd.FileName,false);
                }
                sd = new SaveFileDialog
                {
                    InitialDirectory = fbd.SelectedPath,
                    FileName = "LM_res.txt",
                    Title = "Save LM-file?"
                };
                if (sd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    save_result(sd.FileName,true);
                }
            }
        }
        /// <summary>
        /// процедура обработки массива файлов с исходным текстом
        /// кол-во файлов +1 записывается в N
        /// выделяем память под результаты анализа в ResLx, ResLm
        /// имя первого файла 'Total'
        /// на первый позиции в выходном массиве ResLx, ResLm записываются результаты анализа по всему массиву
        /// в цикле по списку анализируемых файлов
        ///     записываем в массив имен название файла
        ///     запускаем анализ одного файла в процедуре process_file
        /// </summary>
        int process_files(string[] fnames)
        {
            // One extra slot goes at index 0 for the totals. For example, 3 files give N = 4:
            // Total plus three per-file columns.
            N = fnames.Count()+1;
            ResLx = new ConcurrentDictionary<string, int>[N];
            ResLm= new ConcurrentDictionary<string, int>[N];
            Names = new string[N];
            Names[0] = "Total";
            ResLx[0] = new ConcurrentDictionary<string, int> ();
            ResLm[0] = new ConcurrentDictionary<string, int> ();
            // File i goes to index i+1, keeping Names, ResLx and ResLm aligned with the column
            // order used in save_result.
            for (int i = 0; i < N - 1; i++)
            {
                Names[i + 1] = fnames[i];
                process_file(convert_file(fnames[i]),i+1);
            }
            // Returns the number of documents, not N, so the label does not count the Total slot.
            return fnames.Count();
        }
        /// <summary>
        /// процедура обработки  файла
        /// запускаем программу mystem.exe на входном файле
        /// </summary>
        private static string convert_file(string fname)
        {
            using (Process p = new Process())
            {
                p.StartInfo.FileName = "mystem";
                // Runs mystem with -n and -e utf-8 and writes its output beside the source file as
                // "<name>.stem". The ".stem" extension does not match the "*.txt" search, so a rerun
                // will not pick these files up as input.
                p.StartInfo.Arguments = string.Format(" -neutf-8 \"{0}\" \"{0}.stem\"", fname);
                p.Start();
                // Waits for mystem to finish so the .stem file is complete before process_file reads
                // it.
                p.WaitForExit();
            }
            return fname+".stem";
        }

        /// <summary>
        /// процедура обработки результата работы mystem.exe
        /// </summary>
        void process_file(string fname, int idx){
            // прочитать в массив строк ответ mystem.exe для текущего документа
            string[] answ;
            using (StreamReader sr = new StreamReader(fname))
            {
                // Lowercasing before counting merges case variants into one key. Splitting on
                // "}\n" leaves each entry as "word{variants" with its closing brace removed.
                // RemoveEmptyEntries drops the empty tail after the last entry.
                answ = sr.ReadToEnd().ToLower().Split(lineSeparators, StringSplitOptions.RemoveEmptyEntries);
            }
            ResLx[idx] = new ConcurrentDictionary<string, int>();
            ResLm[idx] = new ConcurrentDictionary<string, int>();
            // выделить L-форму
            foreach (var s in answ.Select(w => w.Substring(0, w.IndexOf("{"))).AsParallel())
            {
                // Slot 0 accumulates across all files, so it ends up holding the corpus-wide
                // totals.
                ResLx[0][s] = ResLx[0].ContainsKey(s) ? ResLx[0][s] + 1 : 1;
                ResLx[idx][s] = ResLx[idx].ContainsKey(s) ? ResLx[idx][s] + 1 : 1;
            }
            //выделить L+M-формы, используюя имеющиеся разделители
            foreach (var s in answ.Select(w => w.Substring(w.IndexOf("{") + 1, w.Length - w.IndexOf("{") -1)).AsParallel())
            {
                // Each variant separated by '|' or '?' is counted separately, so one word with
                // three variants adds 1 to each of three keys. Empty pieces between separators are
                // discarded.
                foreach (var variant in s.Split(variantSeparators, StringSplitOptions.RemoveEmptyEntries))
                {
                    ResLm[0][variant] = ResLm[0].ContainsKey(variant) ? ResLm[0][variant] + 1 : 1;
                    ResLm[idx][variant] = ResLm[idx].ContainsKey(variant) ? ResLm[idx][variant] + 1 : 1;
                }
            }
        }
        /// <summary>
        /// процедура сохранения матрицы результатов анализа
        /// по умолчанию сохраняется матрица L+M-форм
        /// для сохранения матрицы  L-форм нужно дополнительный признак
        /// </summary>
        private void save_result(string fname, bool lm = true)
        {
            var res = lm ? ResLm : ResLx;
            using(StreamWriter sw = new StreamWriter(fname))
            {
                // The leading tab leaves the word column empty in the header, so the names line up
                // over the count columns.
                sw.Write('\t');
                sw.WriteLine(string.Join("\t", Names));
                // Rows come only from the totals dictionary. Every key counted for any file was
                // also added to slot 0, so no word is missed.
                foreach (var w in res[0].Keys)
                {
                    // The first number in each row is the corpus total, matching "Total" in the
                    // header.
                    sw.Write($"{w}\t{res[0][w]}");
                    for (int i = 1; i < N; i++)
                    {// если для слова нужного файла нет, печатаем 0
                        // A word absent from a file is written as 0, so every row has exactly N
                        // counts.
                        sw.Write('\t'+ (res[i].ContainsKey(w) ? res[i][w] : 0).ToString());
                    }
                    sw.WriteLine();
                }
            }
        }
    }
}
