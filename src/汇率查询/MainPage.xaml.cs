/*
 * A currency converter page: the user picks two currencies from one shared list, types an amount
 * on one side, and a button sends both codes and the amount as a web query, writing the returned
 * text into the opposite box. Picker selections become currency codes by taking the text between
 * parentheses in the chosen entry, and those codes sit in two fields that the buttons use to build
 * the request. While a request runs, both buttons are disabled and the progress bar spins. On
 * leaving the page the two amounts and picker indices go to isolated storage, and the constructor
 * restores them and updates the live tile.
 */
using System;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace 汇率查询
{
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// Code of the first picker's currency; button1 sends it as the source of the pair, button2
        /// sends it as the target.
        /// </summary>
        private string upCurrency;
        /// <summary>
        /// Code of the second picker's currency, used in the opposite positions to upCurrency.
        /// </summary>
        private string downCurrency;
        /// <summary>
        /// Each entry is a display name followed by its code in parentheses, the format
        /// GetCurrencyCode relies on. Both pickers share this one instance, so a saved
        /// SelectedIndex is a position in this list; inserting or reordering entries changes what a
        /// stored index restores to.
        /// </summary>
        System.Collections.ObjectModel.ObservableCollection<Currency> currencyList = new System.Collections.ObjectModel.ObservableCollection<Currency>{
                    new Currency(){oneCurrency="阿联酋迪拉姆 (AED)"},
                    new Currency(){oneCurrency="荷兰安的列斯盾 (ANG)"},
                    new Currency(){oneCurrency="阿根廷比索 (ARS)"},
                    new Currency(){oneCurrency="澳大利亚元 (AUD)"},
                    new Currency(){oneCurrency="孟加拉塔卡 (BDT)"},
                    new Currency(){oneCurrency="保加利亚新列弗 (BGN)"},
                    new Currency(){oneCurrency="巴林第纳尔 (BHD)"},
                    new Currency(){oneCurrency="文莱元 (BND)"},
                    new Currency(){oneCurrency="玻利维亚诺 (BOB)"},
                    new Currency(){oneCurrency="巴西雷亚尔 (BRL)"},
                    new Currency(){oneCurrency="博茨瓦纳普拉 (BWP)"},
                    new Currency(){oneCurrency="加拿大元 (CAD)"},
                    new Currency(){oneCurrency="瑞士法郎 (CHF)"},
                    new Currency(){oneCurrency="智利比索 (CLP)"},
                    new Currency(){oneCurrency="人民币 (CNY)"},
                    new Currency(){oneCurrency="哥伦比亚比索 (COP)"},
                    new Currency(){oneCurrency="哥斯达黎加科朗 (CRC)"},
                    new Currency(){oneCurrency="捷克克郎 (CZK)"},
                    new Currency(){oneCurrency="丹麦克朗 (DKK)"},
                    new Currency(){oneCurrency="多米尼加比索 (DOP)"},
                    new Currency(){oneCurrency="阿尔及利亚第纳尔 (DZD)"},
                    new Currency(){oneCurrency="爱沙尼亚克朗 (EEK)"},
                    new Currency(){oneCurrency="埃及镑 (EGP)"},
                    new Currency(){oneCurrency="欧元 (EUR)"},
                    new Currency(){oneCurrency="斐济元 (FJD)"},
                    new Currency(){oneCurrency="英镑 (GBP)"},
                    new Currency(){oneCurrency="港元 (HKD)"},
                    new Currency(){oneCurrency="洪都拉斯拉伦皮拉 (HNL)"},
                    new Currency(){oneCurrency="克罗地亚库纳 (HRK)"},
                    new Currency(){oneCurrency="匈牙利福林 (HUF)"},
                    new Currency(){oneCurrency="印度尼西亚盾 (IDR)"},
                    new Currency(){oneCurrency="以色列新谢克尔 (ILS)"},
                    new Currency(){oneCurrency="印度卢比 (INR)"},
                    new Currency(){oneCurrency="牙买加元 (JMD)"},
                    new Currency(){oneCurrency="约旦第纳尔 (JOD)"},
                    new Currency(){oneCurrency="日元 (JPY)"},
                    new Currency(){oneCurrency="肯尼亚先令 (KES)"},
                    new Currency(){oneCurrency="韩圆 (KRW)"},
                    new Currency(){oneCurrency="科威特第纳尔 (KWD)"},
                    new Currency(){oneCurrency="开曼元 (KYD)"},
                    new Currency(){oneCurrency="哈萨克斯坦坚戈 (KZT)"},
                    new Currency(){oneCurrency="黎巴嫩镑 (LBP)"},
                    new Currency(){oneCurrency="斯里兰卡卢比 (LKR)"},
                    new Currency(){oneCurrency="立陶宛立特 (LTL)"},
                    new Currency(){oneCurrency="拉脱维亚拉特 (LVL)"},
                    new Currency(){oneCurrency="摩洛哥迪拉姆 (MAD)"},
                    new Currency(){oneCurrency="摩尔多瓦列伊 (MDL)"},
                    new Currency(){oneCurrency="马其顿戴代纳尔 (MKD)"},
                    new Currency(){oneCurrency="毛里求斯卢比 (MUR)"},
                    new Currency(){oneCurrency="马尔代夫卢菲亚 (MVR)"},
                    new Currency(){oneCurrency="墨西哥比索 (MXN)"},
                    new Currency(){oneCurrency="马来西亚林吉特 (MYR)"},
                    new Currency(){oneCurrency="纳米比亚元 (NAD)"},
                    new Currency(){oneCurrency="尼日利亚奈拉 (NGN)"},
                    new Currency(){oneCurrency="尼加拉瓜金科多巴 (NIO)"},
                    new Currency(){oneCurrency="挪威克朗 (NOK)"},
                    new Currency(){oneCurrency="尼泊尔卢比 (NPR)"},
                    new Currency(){oneCurrency="新西兰元 (NZD)"},
                    new Currency(){oneCurrency="阿曼里亚尔 (OMR)"},
                    new Currency(){oneCurrency="秘鲁新索尔 (PEN)"},
                    new Currency(){oneCurrency="巴布亚新几内亚基那 (PGK)"},
                    new Currency(){oneCurrency="菲律宾比索 (PHP)"},
                    new Currency(){oneCurrency="巴基斯坦卢比 (PKR)"},
                    new Currency(){oneCurrency="波兰兹罗提 (PLN)"},
                    new Currency(){oneCurrency="巴拉圭瓜拉尼 (PYG)"},
                    new Currency(){oneCurrency="卡塔尔里亚尔 (QAR)"},
                    new Currency(){oneCurrency="罗马尼亚列伊 (RON)"},
                    new Currency(){oneCurrency="塞尔维亚第纳尔 (RSD)"},
                    new Currency(){oneCurrency="俄国卢布 (RUB)"},
                    new Currency(){oneCurrency="沙特里亚尔 (SAR)"},
                    new Currency(){oneCurrency="塞舌尔卢比 (SCR)"},
                    new Currency(){oneCurrency="瑞典克朗 (SEK)"},
                    new Currency(){oneCurrency="新加坡元 (SGD)"},
                    new Currency(){oneCurrency="斯洛伐克克朗 (SKK)"},
                    new Currency(){oneCurrency="塞拉利昂利昂 (SLL)"},
                    new Currency(){oneCurrency="萨尔瓦多科朗 (SVC)"},
                    new Currency(){oneCurrency="泰铢 (THB)"},
                    new Currency(){oneCurrency="突尼斯第纳尔 (TND)"},
                    new Currency(){oneCurrency="土耳其里拉 (TRY)"},
                    new Currency(){oneCurrency="特立尼达和多巴哥元 (TTD)"},
                    new Currency(){oneCurrency="新台币 (TWD)"},
                    new Currency(){oneCurrency="坦桑尼亚先令 (TZS)"},
                    new Currency(){oneCurrency="乌克兰格里夫尼亚 (UAH)"},
                    new Currency(){oneCurrency="乌干达先令 (UGX)"},
                    new Currency(){oneCurrency="美元 (USD)"},
                    new Currency(){oneCurrency="乌拉圭比索 (UYU)"},
                    new Currency(){oneCurrency="乌兹别克斯坦苏姆 (UZS)"},
                    new Currency(){oneCurrency="委内瑞拉玻利瓦尔 (VEF)"},
                    new Currency(){oneCurrency="越南盾 (VND)"},
                    new Currency(){oneCurrency="非洲金融共同体法郎 (XOF)"},
                    new Currency(){oneCurrency="也门里亚尔 (YER)"},
                    new Currency(){oneCurrency="南非兰特 (ZAR)"},
                    new Currency(){oneCurrency="赞比亚克瓦查 (ZMK)"}
                };
        public MainPage()
        {
            InitializeComponent();
            // Defaults are set before binding and restoring, so requests still use CNY to USD if
            // no selection handler ever assigns these fields.
            upCurrency = "CNY";
            downCurrency = "USD";
            BindListPicker();
            // Runs after BindListPicker because a stored SelectedIndex only has meaning once the
            // pickers have their items.
            LoadDataFromIsoStorage();
            ChangeTiles();
        }
        private void ChangeTiles()
        {
            // The first entry of ActiveTiles is the application's primary tile.
            ShellTile tile=ShellTile.ActiveTiles.First();
            StandardTileData tileData =
            new StandardTileData
            {
                BackgroundImage = new Uri("Background.png", UriKind.Relative),
                BackTitle = "Money...",
                BackBackgroundImage = new Uri("Background2.png",UriKind.Relative)
            };
            // Replaces the tile's front background, back background and back title; the images are
            // relative URIs resolved against the app package.
            tile.Update(tileData);
        }

        private void BindListPicker()
        {
            listPicker1.ItemsSource = currencyList;
            listPicker2.ItemsSource = currencyList;
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Only emptiness is checked; any other text goes into the query as typed.
            if (textBox1.Text=="" || textBox1.Text==null)
            {
                MessageBox.Show("货币数量不能为空！");
                return;
            }
            this.performanceProgressBar1.IsIndeterminate = true;
            // Both buttons are disabled so a second request cannot start while this one runs; the
            // completion handler turns them back on.
            this.button1.IsEnabled = false;
            this.button2.IsEnabled = false;
            System.Net.WebClient downloader = new System.Net.WebClient();
            // The handler is attached before DownloadStringAsync starts, so the completion cannot
            // be missed.
            downloader.DownloadStringCompleted += currencyClient_DownloadStringCompleted;
            // With CNY, USD and an amount of 100 the query reads exchange=CNY|USD&count=100,
            // asking how much 100 CNY is in USD.
            string url=string.Format("http://api.rates.example/currency/?exchange={0}|{1}&count={2}",upCurrency,downCurrency,this.textBox1.Text);

            downloader.DownloadStringAsync(new Uri(url));
        }
        void currencyClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            this.performanceProgressBar1.IsIndeterminate = false;
            try
            {
                // e.Result throws when the download failed or was cancelled, so the catch shows
                // the network message and textBox2 keeps its previous text.
                textBox2.Text = e.Result;
            }
            catch (Exception)
            {
                MessageBox.Show("网络异常，请检查！");
            }
            // Placed after the try/catch so the buttons come back on both the success and the
            // failure path.
            this.button1.IsEnabled = true;
            this.button2.IsEnabled = true;
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            if (textBox2.Text == "" || textBox2.Text == null)
            {
                MessageBox.Show("货币数量不能为空！");
                return;
            }
            this.performanceProgressBar1.IsIndeterminate = true;
            this.button1.IsEnabled = false;
            this.button2.IsEnabled = false;
            System.Net.WebClient downloader = new System.Net.WebClient();
            downloader.DownloadStringCompleted += currencyClient2_DownloadStringCompleted;
            // Reverse direction: the second currency is the source and the amount comes from
            // textBox2, e.g. USD, CNY and 20 give exchange=USD|CNY&count=20.
            string url = string.Format("http://api.rates.example/currency/?exchange={0}|{1}&count={2}",downCurrency, upCurrency,this.textBox2.Text);

            downloader.DownloadStringAsync(new Uri(url));
        }
        
        private void currencyClient2_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            this.performanceProgressBar1.IsIndeterminate = false;
            try
            {
                // The converted amount lands in the first box, the mirror of
                // currencyClient_DownloadStringCompleted.
                textBox1.Text = e.Result;
            }
            catch (Exception)
            {
                MessageBox.Show("网络异常，请检查！");
            }
            this.button1.IsEnabled = true;
            this.button2.IsEnabled = true;
        }

        /// <summary>
        /// Returns the text between the first '(' and the first ')'; for "人民币 (CNY)" leftPos is 4
        /// and rightPos is 8, so Substring(5, 3) yields "CNY". Null is returned when either bracket
        /// is missing or ')' comes before '('.
        /// </summary>
        private string GetCurrencyCode(string s)
        {
            int leftPos = s.IndexOf('(');
            int rightPos = s.IndexOf(')');

            if (leftPos < 0 || rightPos < 0 || rightPos <= leftPos)
            {
                return null;
            }
            return s.Substring(leftPos + 1, rightPos - leftPos - 1);
        }

        private void listPicker1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The picker's position indexes straight into currencyList, which is its ItemsSource.
            upCurrency = GetCurrencyCode(currencyList.ElementAt(this.listPicker1.SelectedIndex).oneCurrency);
        }

        private void listPicker2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            downCurrency = GetCurrencyCode(currencyList.ElementAt(this.listPicker2.SelectedIndex).oneCurrency);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            System.IO.IsolatedStorage.IsolatedStorageSettings settings = System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings;
            // Add is used only for a new key because adding an existing key throws; otherwise the
            // indexer overwrites the value.
            if (!settings.Contains("moneyOne"))
                settings.Add("moneyOne",this.textBox1.Text);
            else
                settings["moneyOne"]=this.textBox1.Text;


            if (!settings.Contains("moneyTwo"))
                settings.Add("moneyTwo", this.textBox2.Text);
            else
                settings["moneyTwo"] = this.textBox2.Text;

            // Indices are stored as strings, and LoadDataFromIsoStorage turns them back into
            // numbers with int.Parse.
            if (!settings.Contains("currencyOne"))
                settings.Add("currencyOne", this.listPicker1.SelectedIndex.ToString());
            else
                settings["currencyOne"] = this.listPicker1.SelectedIndex.ToString();


            if (!settings.Contains("currencyTwo"))
                settings.Add("currencyTwo", this.listPicker2.SelectedIndex.ToString());
            else
                settings["currencyTwo"] = this.listPicker2.SelectedIndex.ToString();

            // Writes the settings to storage now instead of leaving them only in memory.
            settings.Save();
        }

        private void LoadDataFromIsoStorage()
        {
            //判断字符是否存在IsolatedStorageSettings集合里
            if (System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Contains("moneyOne"))
            {
                //得到字符值
                string text = System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings["moneyOne"] as string;
                //显示
                this.textBox1.Text = text;
            }
            if (System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Contains("moneyTwo"))
            {
                //得到字符值
                string text = System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings["moneyTwo"] as string;
                //显示
                this.textBox2.Text = text;
            }
            // Restoring the index reselects the saved currency in the first picker.
            if (System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Contains("currencyOne"))
            {
                //得到字符值
                string index = System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings["currencyOne"] as string;
                //显示
                this.listPicker1.SelectedIndex=int.Parse(index);
            }
            if (System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Contains("currencyTwo"))
            {
                //得到字符值
                string index = System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings["currencyTwo"] as string;
                //显示
                this.listPicker2.SelectedIndex = int.Parse(index);
            }
        }
    }
    /// <summary>
    /// Holds one picker entry: the display name with the code in parentheses, the only form
    /// GetCurrencyCode can read.
    /// </summary>
    public class Currency
    {
        public string oneCurrency{ set; get; }
    }
}
