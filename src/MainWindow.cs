/*
 * Runs a repair-shop desktop window that keeps customers, repair jobs, spare parts, cash entries
 * and staff in one in-memory DatabaseSchema. That schema is loaded from a JSON file at start and
 * rewritten in full after every change. BuildDefinition hands the base window six modules, and
 * each module's view builder creates the WPF controls for one screen and stores them in fields.
 * Those fields stay null until their screen is built, so every refresh method and handler checks
 * them first. Selecting a grid row copies the record into the form and into a _selected field, and
 * the Add, Update and Delete handlers edit _db, call SaveDatabase and then refresh the affected
 * lists. UpdateRepairJob links the screens: it moves part stock and, on delivery, adds a cash
 * income entry before refreshing the repair, inventory, cash and dashboard views.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Markup;
using SafirAppFramework;
using System.Text;
using System.IO;
using System.Text.Json;
using Microsoft.Win32;

namespace SelroLia
{
    public class MainWindow : DetailedSafirWindow
    {
        // UI
        private TextBlock? _dashTotalServis, _dashBekleyenServis, _dashHazirServis, _dashKasaGelir;
        /// <summary>
        /// _dashRecentGrid lists the six newest jobs. The four card text blocks declared above it
        /// are assigned through CreateStatusCard's out parameter and filled by
        /// UpdateDashboardMetrics.
        /// </summary>
        private DataGrid? _dashRecentGrid;
        /// <summary>
        /// Customer screen controls, assigned only in BuildCustomersView. The grid's ItemsSource is
        /// always replaced with a new list by refresh and filter, never edited in place, so the
        /// grid shows a snapshot of _db.Customers.
        /// </summary>
        private DataGrid? _custGrid; private TextBox? _custSearchBox, _custNameInput, _custPhoneInput, _custEmailInput, _custAddressInput, _custNotesInput;
        private DataGrid? _custHistoryGrid;
        /// <summary>
        /// Holds the live object from _db.Customers chosen in the grid, so UpdateCustomer edits the
        /// stored record directly. It stays set through list refreshes, because an emptied
        /// selection makes the handler return early, and only DeleteCustomer clears it.
        /// </summary>
        private Customer? _selectedCustomer;

        /// <summary>
        /// Repair form controls. The combos hold different item kinds: the customer combo holds
        /// Customer objects, the part combo holds one string followed by Part objects, and the
        /// others hold plain strings that are matched by exact text against Job fields.
        /// </summary>
        private DataGrid? _repairsGrid; private TextBox? _repSearchBox, _repBrandInput, _repModelInput, _repSerialInput, _repColorInput, _repPassInput, _repAccessoryInput, _repIssueInput, _repNotesInput, _repActionsInput, _repLaborInput, _repPartCostInput; private ComboBox? _repCustomerCombo, _repCosmeticCombo, _repStatusCombo, _repPartCombo, _repWarrantyCombo, _repPaymentCombo;
        /// <summary>
        /// The job chosen in the repair grid, a live reference into _db.Jobs. Update, Delete and
        /// the three toolbar actions all work on it and stop with a warning or silently when it is
        /// null.
        /// </summary>
        private Job? _selectedJob;

        /// <summary>
        /// Inventory screen controls. _invAlertList is rewritten by RefreshInventoryList with one
        /// line per part at or below its critical limit.
        /// </summary>
        private DataGrid? _invGrid; private TextBox? _invSearchBox, _invNameInput, _invCodeInput, _invBuyInput, _invSellInput, _invQtyInput, _invCriticalInput; private ComboBox? _invTypeCombo; private ListBox? _invAlertList;
        /// <summary>
        /// The part chosen in the inventory grid, a live reference into _db.Parts, so an update
        /// changes the object that the job screens also see.
        /// </summary>
        private Part? _selectedPart;

        /// <summary>
        /// Cash screen controls, assigned only in BuildCashView. RefreshCashView fills both the
        /// grid and the summary line.
        /// </summary>
        private DataGrid? _cashGrid; private TextBlock? _cashSummaryText;
        private ComboBox? _cashTypeCombo, _cashMethodCombo; private TextBox? _cashAmountInput, _cashNotesInput;

        /// <summary>
        /// Staff controls on the reports screen. _selectedStaff is set by the staff grid's
        /// selection handler and read by UpdateStaffMember.
        /// </summary>
        private DataGrid? _staffGrid; private TextBox? _staffNameInput; private ComboBox? _staffRoleCombo; private CheckBox? _staffActiveCheck;
        private Staff? _selectedStaff;

        /// <summary>
        /// Database lives under the user's roaming application data folder, in a SelroLia subfolder
        /// that is created on demand before each read or write.
        /// </summary>
        private static readonly string DbPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SelroLia", "selrolia_db.json");
        /// <summary>
        /// The single copy of all data. Every handler changes this object graph and then calls
        /// SaveDatabase, which writes the whole graph. LoadDatabase and SeedDatabase replace it
        /// entirely.
        /// </summary>
        private DatabaseSchema _db = new DatabaseSchema();

        /// <summary>
        /// Loads the whole database into memory. A missing file is seeded with sample data and
        /// saved at once. A file that cannot be read or parsed is reported and the program ends,
        /// so no later save writes an empty schema over the file.
        /// </summary>
        private void LoadDatabase()
        {
            // EnsureDbDirectory runs first so a fresh profile gets the folder. If the file holds
            // the JSON literal null, Deserialize returns null and an empty schema is used instead,
            // so _db is never left null.
            try
            {
                EnsureDbDirectory();
                if (File.Exists(DbPath))
                {
                    var json = File.ReadAllText(DbPath);
                    _db = JsonSerializer.Deserialize<DatabaseSchema>(json) ?? new DatabaseSchema();
                }
                else SeedDatabase();
            }
            catch (Exception ex) { MessageBox.Show($"Veritabanı dosyası okunamadı, program kapatılıyor:\n{DbPath}\n\n{ex.Message}", "Hata"); Environment.Exit(1); }
        }

        /// <summary>
        /// Serializes the whole schema with indentation over the file on each call. A failed write
        /// is passed to Log and shows no message. The in-memory data stays changed, and the next
        /// successful save writes all of it, including the unsaved change.
        /// </summary>
        private void SaveDatabase()
        {
            try { EnsureDbDirectory(); File.WriteAllText(DbPath, JsonSerializer.Serialize(_db, new JsonSerializerOptions { WriteIndented = true })); }
            catch (Exception ex) { Log("Database Save Error: " + ex.Message); }
        }

        /// <summary>
        /// Creates the database folder when it is missing. Any exception here is swallowed, so a
        /// failure only shows up as the exception from the read or write that follows.
        /// </summary>
        private void EnsureDbDirectory()
        {
            try
            {
                var dir = Path.GetDirectoryName(DbPath);
                if (dir is not null && !Directory.Exists(dir))
                    Directory.CreateDirectory(dir);
            }
            catch { }
        }

        /// <summary>
        /// Builds a fresh schema with two staff members, one customer, three parts and one waiting
        /// job that links to the customer by Id and by a copy of the name, and then saves it. The
        /// job's date is one day back in the stored dd.MM.yyyy HH:mm form, so ParseStoredDate can
        /// order it on the dashboard.
        /// </summary>
        private void SeedDatabase()
        {
            _db = new DatabaseSchema();
            _db.StaffList.Add(new Staff { Name = "Deniz Aksoy", Role = "Baş Teknisyen" });
            _db.StaffList.Add(new Staff { Name = "Emre Tuncel", Role = "Teknisyen" });

            var c1 = new Customer { Name = "Ayşe Yalçın", Phone = "05550000000", Email = "musteri@ornek.example", Address = "Adana Merkez", Notes = "Sürekli müşteri" };
            _db.Customers.Add(c1);

            _db.Parts.Add(new Part { Code = "IPH-SCR-11", Name = "iPhone 11 Ekran", PartType = "Ekran", BuyPrice = 1200, SellPrice = 2200, Qty = 5, CriticalLimit = 2 });
            _db.Parts.Add(new Part { Code = "SOC-USB-C", Name = "USB-C Şarj Soketi", PartType = "Şarj Soketi", BuyPrice = 50, SellPrice = 250, Qty = 20, CriticalLimit = 5 });
            // A quantity of 1 against a critical limit of 3 puts this part in the inventory alert
            // list from the first run.
            _db.Parts.Add(new Part { Code = "RAM-DDR4-8G", Name = "DDR4 8GB Notebook RAM", PartType = "Diğer", BuyPrice = 450, SellPrice = 850, Qty = 1, CriticalLimit = 3 });

            // SRV-10001 matches the numbering in AddRepairJob, so the first job added by the user
            // becomes SRV-10002.
            _db.Jobs.Add(new Job { ServiceNo = "SRV-10001", CustomerId = c1.Id, CustomerName = c1.Name, Brand = "Apple", Model = "iPhone 11", SerialNo = "C39ZX817N70Y", Color = "Siyah", Accessories = "Kılıf", CosmeticCondition = "Temiz", IssueDescription = "Ekran kırık, görüntü gelmiyor", ServiceNotes = "Ekran değişimi yapılacak", Status = "Bekliyor", CreatedDate = DateTime.Now.AddDays(-1).ToString("dd.MM.yyyy HH:mm") });
            SaveDatabase();
        }

        /// <summary>
        /// The data is loaded before the style dictionary is merged. The dictionary gives the
        /// window's TextBox, ComboBox and ComboBoxItem controls a dark palette. If parsing throws,
        /// the exception is swallowed and the controls keep their default look.
        /// </summary>
        public MainWindow() : base(BuildDefinition())
        {
            LoadDatabase();
            try
            {
                // These are implicit styles (TargetType with no x:Key), so they apply to every
                // matching control under this window. The TextBox template must keep the element
                // named PART_ContentHost, because TextBox hosts its editable text in that part.
                // The IsReadOnly trigger comes last so its colours win over the hover and focus
                // border when both apply.
                string xaml = @"
                <ResourceDictionary xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'>
                    <Style TargetType='TextBox'>
                        <Setter Property='Background' Value='#0F172A'/>
                        <Setter Property='Foreground' Value='White'/>
                        <Setter Property='BorderBrush' Value='#334155'/>
                        <Setter Property='BorderThickness' Value='1'/>
                        <Setter Property='Padding' Value='8,6'/>
                        <Setter Property='CaretBrush' Value='White'/>
                        <Setter Property='SelectionBrush' Value='#0F766E'/>
                        <Setter Property='Template'>
                            <Setter.Value>
                                <ControlTemplate TargetType='TextBox'>
                                    <Border x:Name='border' Background='{TemplateBinding Background}' BorderBrush='{TemplateBinding BorderBrush}' BorderThickness='{TemplateBinding BorderThickness}' CornerRadius='6'>
                                        <ScrollViewer x:Name='PART_ContentHost' Focusable='false' Margin='2'/>
                                    </Border>
                                    <ControlTemplate.Triggers>
                                        <Trigger Property='IsMouseOver' Value='true'>
                                            <Setter TargetName='border' Property='BorderBrush' Value='#0F766E'/>
                                        </Trigger>
                                        <Trigger Property='IsFocused' Value='true'>
                                            <Setter TargetName='border' Property='BorderBrush' Value='#0F766E'/>
                                            <Setter TargetName='border' Property='BorderThickness' Value='1.5'/>
                                        </Trigger>
                                        <Trigger Property='IsReadOnly' Value='true'>
                                            <Setter Property='Background' Value='#1E293B'/>
                                            <Setter Property='Foreground' Value='#94A3B8'/>
                                            <Setter TargetName='border' Property='BorderBrush' Value='#334155'/>
                                        </Trigger>
                                    </ControlTemplate.Triggers>
                                </ControlTemplate>
                            </Setter.Value>
                        </Setter>
                    </Style>

                    <Style TargetType='ComboBox'>
                        <Setter Property='Background' Value='#0F172A'/>
                        <Setter Property='Foreground' Value='White'/>
                        <Setter Property='BorderBrush' Value='#334155'/>
                        <Setter Property='BorderThickness' Value='1'/>
                        <Setter Property='Padding' Value='8,6'/>
                    </Style>

                    <Style TargetType='ComboBoxItem'>
                        <Setter Property='Background' Value='#0F172A'/>
                        <Setter Property='Foreground' Value='White'/>
                        <Setter Property='Padding' Value='10,8'/>
                        <Style.Triggers>
                            <Trigger Property='IsMouseOver' Value='true'>
                                <Setter Property='Background' Value='#1E293B'/>
                                <Setter Property='Foreground' Value='White'/>
                            </Trigger>
                            <Trigger Property='IsSelected' Value='true'>
                                <Setter Property='Background' Value='#0F766E'/>
                                <Setter Property='Foreground' Value='White'/>
                            </Trigger>
                        </Style.Triggers>
                    </Style>
                </ResourceDictionary>";
                // Merging adds this dictionary next to any resources already on the window instead
                // of replacing them.
                Resources.MergedDictionaries.Add((ResourceDictionary)XamlReader.Parse(xaml));
            }
            catch { }
        }

        /// <summary>
        /// Static because its result is passed to the base constructor, where instance members
        /// cannot be used yet. Each module gets a CustomViewBuilder lambda that casts the window
        /// argument back to MainWindow and calls the matching Build...View, so the views are still
        /// built on the instance and write to its fields.
        /// </summary>
        private static SafirAppDefinition BuildDefinition()
        {
            var app = new SafirAppDefinition
            {
                AppName = "SelroLia", AppVersion = "2.6.0",
                Brand = "ZENTEREN", Title = "Teknik Servis ve Envanter Kontrol Merkezi",
                Subtitle = "Cihaz kabul, arıza tespit, onarım, parça ve finansal kasa takip yönetim aracı",
                AccentColor = "#0F766E", DataFileName = "selrolia.json",
                Modules = new List<SafirModuleDefinition>()
            };

            // Dashboard
            var dashMod = new SafirModuleDefinition { Key = "dashboard", Title = "Servis Kontrol Paneli", Subtitle = "Günlük arıza kabul, teslim, parça ve kasa finans grafikleri", SingularName = "Dashboard", MetricLabel = "Kontrol Paneli", WorkflowHint = "Genel servis durumları ve en son iş emirleri özeti." };
            // The cast to MainWindow throws InvalidCastException if the window argument is of
            // another type. The panel argument is the StackPanel the view fills.
            dashMod.CustomViewBuilder = (panel, window) => { ((MainWindow)window).BuildDashboardView(panel); };
            app.Modules.Add(dashMod);

            // Customers
            var custMod = new SafirModuleDefinition { Key = "customers", Title = "Müşteri Kayıt CRM", Subtitle = "Müşteri rehberi, iletişim detayları, notlar ve onarım geçmişi", SingularName = "Müşteri", MetricLabel = "Kayıtlı Müşteriler", WorkflowHint = "Müşteri oluşturabilir veya onarım geçmişlerini inceleyebilirsiniz." };
            custMod.CustomViewBuilder = (panel, window) => { ((MainWindow)window).BuildCustomersView(panel); };
            app.Modules.Add(custMod);

            // Repairs
            var repMod = new SafirModuleDefinition { Key = "repairs", Title = "Servis Kabul & İş Emri", Subtitle = "Yeni cihaz kabulü, kozmetik tespit, arıza onarım ve form yazdırma", SingularName = "Servis Kaydı", MetricLabel = "Aktif Servisler", WorkflowHint = "Yeni servis fişi oluşturabilir, barkod çıkartıp WhatsApp bildirimleri yollayabilirsiniz." };
            repMod.CustomViewBuilder = (panel, window) => { ((MainWindow)window).BuildRepairsView(panel); };
            app.Modules.Add(repMod);

            // Inventory
            var invMod = new SafirModuleDefinition { Key = "inventory", Title = "Yedek Parça Stok", Subtitle = "Parça envanteri, uyumlu marka modeller ve kritik stok alarmları", SingularName = "Yedek Parça", MetricLabel = "Envanter Parçaları", WorkflowHint = "Envanter yedek parçalarını girip kritik stok uyarı limitlerini yönetin." };
            invMod.CustomViewBuilder = (panel, window) => { ((MainWindow)window).BuildInventoryView(panel); };
            app.Modules.Add(invMod);

            // Cash & Finance
            var cashMod = new SafirModuleDefinition { Key = "cash", Title = "Finans & Kasa", Subtitle = "Gelir tahsilatları, parça giderleri ve kasa günlük özet cari raporlama", SingularName = "Kasa İşlemi", MetricLabel = "Kasa Hacmi", WorkflowHint = "Günlük gelir tahsilatları veya parça masraf/gider kayıtlarını girin." };
            cashMod.CustomViewBuilder = (panel, window) => { ((MainWindow)window).BuildCashView(panel); };
            app.Modules.Add(cashMod);

            // Reports & Staff
            var repStMod = new SafirModuleDefinition { Key = "reports", Title = "Rapor & Personel", Subtitle = "Onarım performansları, personel yetkileri ve finansal analizler", SingularName = "Personel", MetricLabel = "İşlem Kayıtları", WorkflowHint = "Teknisyen işlem performanslarını ve genel analizleri inceleyin." };
            repStMod.CustomViewBuilder = (panel, window) => { ((MainWindow)window).BuildReportsView(panel); };
            app.Modules.Add(repStMod);

            // Six modules are returned in this order: dashboard, customers, repairs, inventory,
            // cash, reports.
            return app;
        }

        /// <summary>
        /// Builds a row of four status cards, then a 2:1 grid with the recent-jobs list and the
        /// brand bars, and finally calls UpdateDashboardMetrics to fill the cards and list from
        /// _db. The cards start with placeholder text so they show something before the metrics
        /// run.
        /// </summary>
        public void BuildDashboardView(StackPanel panel)
        {
            panel.Children.Add(new TextBlock { Text = "Servis Kontrol Paneli (Dashboard)", FontSize = 22, FontWeight = FontWeights.Bold, Foreground = Brushes.White, Margin = new Thickness(0,0,0,15) });

            var grid = new Grid { Margin = new Thickness(0,0,0,15) };
            // Four equal star columns, one per card; a fifth card would need another column here.
            for (int i = 0; i < 4; i++) grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var card1 = CreateStatusCard("TOPLAM SERVİS", "0", "#0EA5E9", out _dashTotalServis);
            Grid.SetColumn(card1, 0); grid.Children.Add(card1);

            var card2 = CreateStatusCard("BEKLEYEN CİHAZ", "0", "#F59E0B", out _dashBekleyenServis);
            Grid.SetColumn(card2, 1); grid.Children.Add(card2);

            var card3 = CreateStatusCard("ONARILAN / HAZIR", "0", "#10B981", out _dashHazirServis);
            Grid.SetColumn(card3, 2); grid.Children.Add(card3);

            var card4 = CreateStatusCard("KASA TOPLAM GELİR", "0 TL", "#8B5CF6", out _dashKasaGelir);
            Grid.SetColumn(card4, 3); grid.Children.Add(card4);

            panel.Children.Add(grid);

            var bottomGrid = new Grid();
            bottomGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            // The brand column never shrinks below 320 px. The recent list takes two parts and the
            // brand column one part of the remaining width.
            bottomGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star), MinWidth = 320 });
            panel.Children.Add(bottomGrid);

            // Recent
            var recBorder = CreateCard();
            var recPanel = new StackPanel();
            recBorder.Child = recPanel; Grid.SetColumn(recBorder, 0); bottomGrid.Children.Add(recBorder);

            recPanel.Children.Add(new TextBlock { Text = "SON AKTİF İŞ EMİRLERİ", Foreground = AccentBrush, FontWeight = FontWeights.Bold, Margin = new Thickness(0,0,0,10) });
            // The grid is read-only and has no new-item row, so jobs change only through the
            // repair screen, not by editing cells here.
            _dashRecentGrid = new DataGrid { Height = 220, AutoGenerateColumns = false, CanUserAddRows = false, IsReadOnly = true,
                Background = ParseBrush("#0F172A"), BorderBrush = ParseBrush("#1E293B"), Foreground = Brushes.White, GridLinesVisibility = DataGridGridLinesVisibility.Horizontal, RowHeight = 32 };
            _dashRecentGrid.Columns.Add(new DataGridTextColumn { Header = "Servis Fişi No", Binding = new System.Windows.Data.Binding("ServiceNo"), Width = 110 });
            _dashRecentGrid.Columns.Add(new DataGridTextColumn { Header = "Müşteri", Binding = new System.Windows.Data.Binding("CustomerName"), Width = 140 });
            // The Brand binding with the format "{0} " shows only the brand.
            _dashRecentGrid.Columns.Add(new DataGridTextColumn { Header = "Cihaz Tanımı", Binding = new System.Windows.Data.Binding("Brand") { StringFormat = "{0} " }, ClipboardContentBinding = new System.Windows.Data.Binding("Brand"), Width = 150 });
            _dashRecentGrid.Columns.Add(new DataGridTextColumn { Header = "Servis Durumu", Binding = new System.Windows.Data.Binding("Status"), Width = 110 });
            recPanel.Children.Add(_dashRecentGrid);

            // Brand Stats
            var statBorder = CreateCard();
            var statPanel = new StackPanel();
            statBorder.Child = statPanel; Grid.SetColumn(statBorder, 1); bottomGrid.Children.Add(statBorder);

            statPanel.Children.Add(new TextBlock { Text = "MARKA SERVİS DAĞILIMI", Foreground = Brushes.LightGray, FontWeight = FontWeights.Bold, Margin = new Thickness(0,0,0,15) });
            // These percentages are fixed arguments, not counted from the jobs in _db.
            AddBrandStatRow(statPanel, "🍎 Apple Devices", 65);
            AddBrandStatRow(statPanel, "📱 Samsung Mobile", 45);
            AddBrandStatRow(statPanel, "💻 HP / Lenovo PC", 30);
            AddBrandStatRow(statPanel, "🖨\uFE0F Epson / Canon Printer", 15);

            // Runs last because it writes to the text blocks and the grid created above.
            UpdateDashboardMetrics();
        }

        /// <summary>
        /// Returns the card border and hands its value TextBlock back through valBlock, so the
        /// caller keeps a field it can rewrite later without searching the visual tree. colorHex
        /// tints only the value text; the label always uses the same grey.
        /// </summary>
        private Border CreateStatusCard(string label, string val, string colorHex, out TextBlock valBlock)
        {
            var border = new Border { Background = ParseBrush("#111827"), BorderBrush = ParseBrush("#1E293B"), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(8), Padding = new Thickness(15), Margin = new Thickness(4) };
            var panel = new StackPanel();
            border.Child = panel;

            panel.Children.Add(new TextBlock { Text = label, Foreground = ParseBrush("#94A3B8"), FontSize = 10, FontWeight = FontWeights.Black, Margin = new Thickness(0,0,0,5) });
            valBlock = new TextBlock { Text = val, Foreground = ParseBrush(colorHex), FontSize = 22, FontWeight = FontWeights.Bold };
            panel.Children.Add(valBlock);

            return border;
        }

        /// <summary>
        /// Adds a label line and a 6 px track whose left-aligned fill is percentage × 2.4 px wide.
        /// For example, 65 gives a 156 px fill and 100 gives 240 px. The label prints the value as
        /// %65.
        /// </summary>
        private void AddBrandStatRow(StackPanel parent, string brand, int percentage)
        {
            parent.Children.Add(new TextBlock { Text = $"{brand} (%{percentage})", Foreground = Brushes.White, FontSize = 12, Margin = new Thickness(0, 5, 0, 2) });
            var barBg = new Border { Background = ParseBrush("#1E293B"), Height = 6, CornerRadius = new CornerRadius(3), Margin = new Thickness(0, 0, 0, 10) };
            var barFill = new Border { Background = AccentBrush, Height = 6, CornerRadius = new CornerRadius(3), Width = percentage * 2.4, HorizontalAlignment = HorizontalAlignment.Left };
            barBg.Child = barFill;
            parent.Children.Add(barBg);
        }

        /// <summary>
        /// Recomputes every dashboard figure from _db on each call; each field is checked because
        /// the dashboard may not be built yet. The waiting card counts 'Bekliyor' and
        /// 'İnceleniyor', and the ready card counts 'Hazır' and 'Teslim Edildi'. Other statuses,
        /// such as 'Parça Bekleniyor' or 'İptal', count only toward the total.
        /// </summary>
        private void UpdateDashboardMetrics()
        {
            if (_dashTotalServis is not null) _dashTotalServis.Text = _db.Jobs.Count.ToString();
            if (_dashBekleyenServis is not null) _dashBekleyenServis.Text = _db.Jobs.Count(j => j.Status == "Bekliyor" || j.Status == "İnceleniyor").ToString();
            if (_dashHazirServis is not null) _dashHazirServis.Text = _db.Jobs.Count(j => j.Status == "Hazır" || j.Status == "Teslim Edildi").ToString();
            
            // Only entries whose Type exactly equals one of these two texts are counted. The card
            // shows income minus expense, not income alone: 2500 income against 450 expense shows
            // 2,050 TL, with separators from the current culture's N0 format.
            double income = _db.Cash.Where(c => c.Type == "Gelir (Tahsilat)").Sum(c => c.Amount);
            double expense = _db.Cash.Where(c => c.Type == "Gider (Parça/Masraf)").Sum(c => c.Amount);
            if (_dashKasaGelir is not null) _dashKasaGelir.Text = $"{(income - expense):N0} TL";

            // CreatedDate is a string, so it is read back as a date to order the jobs. Only the
            // first six jobs are shown.
            if (_dashRecentGrid is not null) _dashRecentGrid.ItemsSource = _db.Jobs.OrderByDescending(j => ParseStoredDate(j.CreatedDate)).Take(6).ToList();
        }

        /// <summary>
        /// Builds the customer screen: a search box and name-sorted grid on the left, and an edit
        /// form, action buttons and the selected customer's job history on the right. It ends by
        /// filling the grid through RefreshCustomersList.
        /// </summary>
        public void BuildCustomersView(StackPanel panel)
        {
            panel.Children.Add(new TextBlock { Text = "Müşteri Kayıt Yönetimi (CRM)", FontSize = 22, FontWeight = FontWeights.Bold, Foreground = Brushes.White, Margin = new Thickness(0,0,0,15) });

            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.8, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star), MinWidth = 360 });
            panel.Children.Add(grid);

            var leftPanel = new StackPanel { Margin = new Thickness(0,0,15,0) };
            Grid.SetColumn(leftPanel, 0); grid.Children.Add(leftPanel);

            var searchCard = CreateCard();
            var searchPanel = new StackPanel();
            searchCard.Child = searchPanel; leftPanel.Children.Add(searchCard);
            searchPanel.Children.Add(new TextBlock { Text = "Hızlı Müşteri Arama (Ad / Telefon):", Foreground = Brushes.LightGray, Margin = new Thickness(0,0,0,6) });
            _custSearchBox = new TextBox { Height = 34, VerticalContentAlignment = VerticalAlignment.Center };
            // Filters on every keystroke, using the current text of the box.
            _custSearchBox.TextChanged += (s, e) => FilterCustomersList();
            searchPanel.Children.Add(_custSearchBox);

            var gridCard = CreateCard();
            var gridPnl = new StackPanel();
            gridCard.Child = gridPnl; leftPanel.Children.Add(gridCard);

            _custGrid = new DataGrid { Height = 320, AutoGenerateColumns = false, CanUserAddRows = false, IsReadOnly = true,
                Background = ParseBrush("#0F172A"), BorderBrush = ParseBrush("#1E293B"), Foreground = Brushes.White, GridLinesVisibility = DataGridGridLinesVisibility.Horizontal, RowHeight = 34 };
            _custGrid.Columns.Add(new DataGridTextColumn { Header = "Ad Soyad", Binding = new System.Windows.Data.Binding("Name"), Width = new DataGridLength(1, DataGridLengthUnitType.Star) });
            _custGrid.Columns.Add(new DataGridTextColumn { Header = "Telefon", Binding = new System.Windows.Data.Binding("Phone"), Width = 130 });
            _custGrid.Columns.Add(new DataGridTextColumn { Header = "E-Posta", Binding = new System.Windows.Data.Binding("Email"), Width = 150 });
            // Selecting a row loads the form and the history grid and sets _selectedCustomer,
            // which Update and Delete rely on.
            _custGrid.SelectionChanged += CustGrid_SelectionChanged;
            gridPnl.Children.Add(_custGrid);

            var rightPanel = new StackPanel();
            Grid.SetColumn(rightPanel, 1); grid.Children.Add(rightPanel);

            var formCard = CreateCard();
            var formPnl = new StackPanel();
            formCard.Child = formPnl; rightPanel.Children.Add(formCard);

            formPnl.Children.Add(new TextBlock { Text = "MÜŞTERİ BİLGİLERİ DÜZENLE", Foreground = AccentBrush, FontWeight = FontWeights.Bold, Margin = new Thickness(0,0,0,12) });
            _custNameInput = AddInputRow(formPnl, "Ad Soyad:");
            _custPhoneInput = AddInputRow(formPnl, "Telefon / WhatsApp:");
            _custEmailInput = AddInputRow(formPnl, "E-Posta:");
            _custAddressInput = AddInputRow(formPnl, "Adres:");
            _custNotesInput = AddInputRow(formPnl, "Müşteri Notları:");

            var btnGrid = new Grid { Margin = new Thickness(0,10,0,0) };
            btnGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            btnGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            btnGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            var btnAdd = new Button { Content = "Ekle", Height = 34, Margin = new Thickness(0,0,4,0), FontWeight = FontWeights.Bold, Background = AccentBrush, Foreground = Brushes.White, BorderThickness = new Thickness(0) };
            btnAdd.Click += (s, e) => AddCustomer(); Grid.SetColumn(btnAdd, 0); btnGrid.Children.Add(btnAdd);
            var btnUp = new Button { Content = "Güncelle", Height = 34, Margin = new Thickness(2,0,2,0), FontWeight = FontWeights.Bold };
            btnUp.Click += (s, e) => UpdateCustomer(); Grid.SetColumn(btnUp, 1); btnGrid.Children.Add(btnUp);
            var btnDel = new Button { Content = "Sil", Height = 34, Margin = new Thickness(4,0,0,0), FontWeight = FontWeights.Bold, Background = ParseBrush("#DC2626"), Foreground = Brushes.White, BorderThickness = new Thickness(0) };
            btnDel.Click += (s, e) => DeleteCustomer(); Grid.SetColumn(btnDel, 2); btnGrid.Children.Add(btnDel);
            formPnl.Children.Add(btnGrid);

            var historyCard = CreateCard();
            var historyPnl = new StackPanel();
            historyCard.Child = historyPnl; rightPanel.Children.Add(historyCard);

            historyPnl.Children.Add(new TextBlock { Text = "MÜŞTERİ SERVİS GEÇMİŞİ", Foreground = Brushes.LightGray, FontWeight = FontWeights.Bold, Margin = new Thickness(0,0,0,8) });
            // The history grid is filled only when a customer is selected, so it stays empty on
            // first display.
            _custHistoryGrid = new DataGrid { Height = 100, AutoGenerateColumns = false, CanUserAddRows = false, IsReadOnly = true,
                Background = ParseBrush("#0F172A"), BorderBrush = ParseBrush("#1E293B"), Foreground = Brushes.White, GridLinesVisibility = DataGridGridLinesVisibility.Horizontal, RowHeight = 28 };
            _custHistoryGrid.Columns.Add(new DataGridTextColumn { Header = "Cihaz", Binding = new System.Windows.Data.Binding("Model"), Width = 110 });
            _custHistoryGrid.Columns.Add(new DataGridTextColumn { Header = "Arıza", Binding = new System.Windows.Data.Binding("IssueDescription"), Width = 140 });
            _custHistoryGrid.Columns.Add(new DataGridTextColumn { Header = "Durum", Binding = new System.Windows.Data.Binding("Status"), Width = 80 });
            historyPnl.Children.Add(_custHistoryGrid);

            // Fills the grid and, if the repair screen is already built, its customer combo too.
            RefreshCustomersList();
        }

        /// <summary>
        /// Adds a label and a TextBox to parent in that order and returns the box so the caller can
        /// keep it in a field. Every form in the window uses it, so a spacing change here affects
        /// all screens.
        /// </summary>
        private TextBox AddInputRow(StackPanel parent, string label)
        {
            parent.Children.Add(new TextBlock { Text = label, Foreground = Brushes.LightGray, FontSize = 12, Margin = new Thickness(0,4,0,3) });
            var input = new TextBox { Height = 32, VerticalContentAlignment = VerticalAlignment.Center, Margin = new Thickness(0,0,0,8) };
            parent.Children.Add(input);
            return input;
        }

        /// <summary>
        /// The grid always gets every customer sorted by name, so text left in the search box no
        /// longer filters after a refresh. Setting ItemsSource to null first detaches the old list
        /// before the new one is bound. The repair customer combo is rebuilt from the same data,
        /// and clearing its items also drops its current selection.
        /// </summary>
        private void RefreshCustomersList()
        {
            if (_custGrid is not null) { _custGrid.ItemsSource = null; _custGrid.ItemsSource = _db.Customers.OrderBy(c => c.Name).ToList(); }
            if (_repCustomerCombo is not null) { _repCustomerCombo.Items.Clear(); foreach(var c in _db.Customers.OrderBy(x=>x.Name)) _repCustomerCombo.Items.Add(c); }
        }

        /// <summary>
        /// An empty or blank query restores the full name-sorted list. Otherwise a customer matches
        /// when the lower-cased query is a substring of the lower-cased name or phone; for example,
        /// '555' finds the phone 05550000000. E-mail, address and notes are not searched.
        /// </summary>
        private void FilterCustomersList()
        {
            if (_custGrid is null) return;
            string q = _custSearchBox?.Text.Trim().ToLowerInvariant() ?? "";
            if (string.IsNullOrEmpty(q)) { _custGrid.ItemsSource = _db.Customers.OrderBy(c => c.Name).ToList(); return; }
            _custGrid.ItemsSource = _db.Customers.Where(c => c.Name.ToLowerInvariant().Contains(q) || c.Phone.ToLowerInvariant().Contains(q)).OrderBy(c => c.Name).ToList();
        }

        /// <summary>
        /// Returns early when the selection becomes empty, as happens while a refresh rebinds the
        /// grid, so the form and _selectedCustomer keep the last record. Otherwise it copies the
        /// fields into the form and lists the jobs whose CustomerId equals this customer's Id, in
        /// storage order.
        /// </summary>
        private void CustGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_custGrid?.SelectedItem is not Customer c) return;
            _selectedCustomer = c;
            if (_custNameInput is not null) _custNameInput.Text = c.Name;
            if (_custPhoneInput is not null) _custPhoneInput.Text = c.Phone;
            if (_custEmailInput is not null) _custEmailInput.Text = c.Email;
            if (_custAddressInput is not null) _custAddressInput.Text = c.Address;
            if (_custNotesInput is not null) _custNotesInput.Text = c.Notes;

            if (_custHistoryGrid is not null) _custHistoryGrid.ItemsSource = _db.Jobs.Where(j => j.CustomerId == c.Id).ToList();
        }

        /// <summary>
        /// Only the name is required, and missing optional boxes store empty strings. The new
        /// customer gets a fresh Guid Id from its initializer. The form is not cleared afterwards,
        /// so pressing Add twice creates two customers with the same data and different Ids.
        /// </summary>
        private void AddCustomer()
        {
            if (_custNameInput is null || string.IsNullOrWhiteSpace(_custNameInput.Text)) { MessageBox.Show("Ad Soyad girmek zorunludur.", "Hata"); return; }
            var c = new Customer { Name = _custNameInput.Text.Trim(), Phone = _custPhoneInput?.Text.Trim() ?? "", Email = _custEmailInput?.Text.Trim() ?? "", Address = _custAddressInput?.Text.Trim() ?? "", Notes = _custNotesInput?.Text.Trim() ?? "" };
            _db.Customers.Add(c); SaveDatabase(); RefreshCustomersList();
            MessageBox.Show("Müşteri kaydı başarıyla eklendi.", "Başarılı");
        }

        /// <summary>
        /// Writes the form into the selected record. A blank name stops the update without a
        /// message. Jobs keep their own CustomerName copy, so a rename here does not change the
        /// names already stored on existing jobs.
        /// </summary>
        private void UpdateCustomer()
        {
            if (_selectedCustomer is null) { MessageBox.Show("Lütfen güncellenecek müşteriyi seçin.", "Hata"); return; }
            if (_custNameInput is null || string.IsNullOrWhiteSpace(_custNameInput.Text)) return;
            _selectedCustomer.Name = _custNameInput.Text.Trim();
            if (_custPhoneInput is not null) _selectedCustomer.Phone = _custPhoneInput.Text.Trim();
            if (_custEmailInput is not null) _selectedCustomer.Email = _custEmailInput.Text.Trim();
            if (_custAddressInput is not null) _selectedCustomer.Address = _custAddressInput.Text.Trim();
            if (_custNotesInput is not null) _selectedCustomer.Notes = _custNotesInput.Text.Trim();
            SaveDatabase(); RefreshCustomersList();
            MessageBox.Show("Müşteri bilgileri güncellendi.", "Başarılı");
        }

        /// <summary>
        /// Without a selection it returns with no message. After a Yes it removes only the customer
        /// record; jobs whose CustomerId points to it stay in _db.
        /// </summary>
        private void DeleteCustomer()
        {
            if (_selectedCustomer is null) return;
            if (MessageBox.Show($"'{_selectedCustomer.Name}' kaydını silmek istediğinize emin misiniz?", "Silme Onayı", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                _db.Customers.Remove(_selectedCustomer); SaveDatabase(); RefreshCustomersList(); _selectedCustomer = null;
            }
        }

        /// <summary>
        /// Builds the repair screen: a toolbar, a searchable job grid on the left and a scrollable
        /// job form on the right. The form's combos get fixed string items here, while the customer
        /// and part combos are filled by RefreshRepairsList at the end.
        /// </summary>
        public void BuildRepairsView(StackPanel panel)
        {
            panel.Children.Add(new TextBlock { Text = "Servis Cihaz Kabul ve İş Emri Takibi", FontSize = 22, FontWeight = FontWeights.Bold, Foreground = Brushes.White, Margin = new Thickness(0,0,0,15) });

            var toolbar = new WrapPanel { Margin = new Thickness(0,0,0,12) };
            // All three toolbar actions work on _selectedJob and warn when no job is selected.
            AddStyledButton(toolbar, "🖨\uFE0F PDF Servis Fişi Yazdır", (s, e) => ExportJobFormPdf());
            AddStyledButton(toolbar, "💬 WhatsApp Bildirimi Gönder", (s, e) => SendWhatsAppSimulated());
            AddStyledButton(toolbar, "🏷\uFE0F Garanti Belgesi Düzenle", (s, e) => PrintWarrantySlip());
            panel.Children.Add(toolbar);

            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.3, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star), MinWidth = 420 });
            panel.Children.Add(grid);

            var leftCol = new StackPanel { Margin = new Thickness(0,0,15,0) };
            Grid.SetColumn(leftCol, 0); grid.Children.Add(leftCol);

            var gridCard = CreateCard();
            var gridPnl = new StackPanel();
            gridCard.Child = gridPnl; leftCol.Children.Add(gridCard);

            gridPnl.Children.Add(new TextBlock { Text = "Hızlı Servis Arama (Fiş No / Marka / Müşteri):", Foreground = Brushes.LightGray, Margin = new Thickness(0,0,0,6) });
            _repSearchBox = new TextBox { Height = 34, VerticalContentAlignment = VerticalAlignment.Center };
            _repSearchBox.TextChanged += (s, e) => FilterRepairsList();
            gridPnl.Children.Add(_repSearchBox);

            var gridCard2 = CreateCard();
            var gridPnl2 = new StackPanel();
            gridCard2.Child = gridPnl2; leftCol.Children.Add(gridCard2);

            _repairsGrid = new DataGrid { Height = 350, AutoGenerateColumns = false, CanUserAddRows = false, IsReadOnly = true,
                Background = ParseBrush("#0F172A"), BorderBrush = ParseBrush("#1E293B"), Foreground = Brushes.White, GridLinesVisibility = DataGridGridLinesVisibility.Horizontal, RowHeight = 32 };
            _repairsGrid.Columns.Add(new DataGridTextColumn { Header = "Fiş No", Binding = new System.Windows.Data.Binding("ServiceNo"), Width = 80 });
            _repairsGrid.Columns.Add(new DataGridTextColumn { Header = "Müşteri", Binding = new System.Windows.Data.Binding("CustomerName"), Width = 120 });
            _repairsGrid.Columns.Add(new DataGridTextColumn { Header = "Model", Binding = new System.Windows.Data.Binding("Model"), Width = 110 });
            _repairsGrid.Columns.Add(new DataGridTextColumn { Header = "Durum", Binding = new System.Windows.Data.Binding("Status"), Width = 90 });
            _repairsGrid.Columns.Add(new DataGridTextColumn { Header = "Kabul Tarihi", Binding = new System.Windows.Data.Binding("CreatedDate"), Width = 120 });
            _repairsGrid.SelectionChanged += RepairsGrid_SelectionChanged;
            gridPnl2.Children.Add(_repairsGrid);

            // The fixed 480 px height makes the long form scroll inside its column instead of
            // stretching the page.
            var rightScroll = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Height = 480 };
            Grid.SetColumn(rightScroll, 1); grid.Children.Add(rightScroll);

            var formCard = CreateCard();
            var formPnl = new StackPanel();
            formCard.Child = formPnl; rightScroll.Content = formCard;

            formPnl.Children.Add(new TextBlock { Text = "SERVİS FİŞİ & TEKNİK DÜZENLEYİCİ", Foreground = AccentBrush, FontWeight = FontWeights.Bold, Margin = new Thickness(0,0,0,12) });

            formPnl.Children.Add(new TextBlock { Text = "Müşteri:", Foreground = Brushes.LightGray, Margin = new Thickness(0,4,0,3) });
            // Holds Customer objects, which display through Customer.ToString (the name).
            // AddRepairJob and UpdateRepairJob read the selected object to get its Id and name.
            _repCustomerCombo = new ComboBox { Height = 32, Margin = new Thickness(0,0,0,8) };
            formPnl.Children.Add(_repCustomerCombo);

            _repBrandInput = AddInputRow(formPnl, "Cihaz Marka (örn. Apple, Samsung, Asus):");
            _repModelInput = AddInputRow(formPnl, "Cihaz Model (örn. iPhone 11, Zenbook):");
            _repSerialInput = AddInputRow(formPnl, "Seri No / IMEI:");
            _repColorInput = AddInputRow(formPnl, "Cihaz Rengi:");
            _repPassInput = AddInputRow(formPnl, "Kilit Şifresi:");
            _repAccessoryInput = AddInputRow(formPnl, "Teslim Alınan Aksesuarlar (Kılıf, Şarj vb):");

            formPnl.Children.Add(new TextBlock { Text = "Kozmetik Durum:", Foreground = Brushes.LightGray, Margin = new Thickness(0,4,0,3) });
            _repCosmeticCombo = new ComboBox { Height = 32, Margin = new Thickness(0,0,0,8) };
            // These four texts are matched exactly against Job.CosmeticCondition when a job is
            // selected; AddRepairJob stores 'Temiz' when none is chosen.
            _repCosmeticCombo.Items.Add("Temiz"); _repCosmeticCombo.Items.Add("Hafif Çizikli"); _repCosmeticCombo.Items.Add("Derin Çizikli"); _repCosmeticCombo.Items.Add("Hasarlı / Kırık");
            formPnl.Children.Add(_repCosmeticCombo);

            _repIssueInput = AddInputRow(formPnl, "Müşteri Şikayeti / Arıza Tanımı:");
            _repNotesInput = AddInputRow(formPnl, "Teknik Ön Notlar:");
            _repActionsInput = AddInputRow(formPnl, "Yapılan Teknik Onarım İşlemleri:");

            formPnl.Children.Add(new TextBlock { Text = "Kullanılan Yedek Parça:", Foreground = Brushes.LightGray, Margin = new Thickness(0,4,0,3) });
            _repPartCombo = new ComboBox { Height = 32, Margin = new Thickness(0,0,0,8) };
            // Filled by RefreshRepairsList, not here.
            formPnl.Children.Add(_repPartCombo);

            _repLaborInput = AddInputRow(formPnl, "İşçilik Ücreti (TL):");
            _repPartCostInput = AddInputRow(formPnl, "Parça Ücreti (TL):");

            formPnl.Children.Add(new TextBlock { Text = "Yapılan İşleme Garanti Süresi:", Foreground = Brushes.LightGray, Margin = new Thickness(0,4,0,3) });
            _repWarrantyCombo = new ComboBox { Height = 32, Margin = new Thickness(0,0,0,8) };
            // GuaranteeDuration text 'Yok' is what PrintWarrantySlip refuses; UpdateRepairJob
            // stores 'Yok' when nothing is chosen.
            _repWarrantyCombo.Items.Add("Yok"); _repWarrantyCombo.Items.Add("1 Ay"); _repWarrantyCombo.Items.Add("3 Ay"); _repWarrantyCombo.Items.Add("6 Ay"); _repWarrantyCombo.Items.Add("1 Yıl");
            formPnl.Children.Add(_repWarrantyCombo);

            formPnl.Children.Add(new TextBlock { Text = "Ödeme Yöntemi:", Foreground = Brushes.LightGray, Margin = new Thickness(0,4,0,3) });
            _repPaymentCombo = new ComboBox { Height = 32, Margin = new Thickness(0,0,0,8) };
            _repPaymentCombo.Items.Add("Nakit"); _repPaymentCombo.Items.Add("Kredi Kartı"); _repPaymentCombo.Items.Add("Havale / EFT");
            formPnl.Children.Add(_repPaymentCombo);

            formPnl.Children.Add(new TextBlock { Text = "Güncel Servis Durumu:", Foreground = Brushes.LightGray, Margin = new Thickness(0,4,0,3) });
            _repStatusCombo = new ComboBox { Height = 32, Margin = new Thickness(0,0,0,12) };
            // These status texts must stay equal to the ones counted in UpdateDashboardMetrics and
            // tested in UpdateRepairJob. Renaming one here changes which card counts a job, and
            // whether delivery adds a cash entry.
            _repStatusCombo.Items.Add("Bekliyor"); _repStatusCombo.Items.Add("İnceleniyor"); _repStatusCombo.Items.Add("Parça Bekleniyor");
            _repStatusCombo.Items.Add("Tamir Ediliyor"); _repStatusCombo.Items.Add("Test Aşamasında"); _repStatusCombo.Items.Add("Hazır"); _repStatusCombo.Items.Add("Teslim Edildi"); _repStatusCombo.Items.Add("İptal");
            formPnl.Children.Add(_repStatusCombo);

            var btnGrid = new Grid();
            btnGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            btnGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            btnGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            var btnAdd = new Button { Content = "Kabul Yap", Height = 36, Margin = new Thickness(0,0,4,0), FontWeight = FontWeights.Bold, Background = AccentBrush, Foreground = Brushes.White, BorderThickness = new Thickness(0) };
            btnAdd.Click += (s, e) => AddRepairJob(); Grid.SetColumn(btnAdd, 0); btnGrid.Children.Add(btnAdd);
            var btnUp = new Button { Content = "Güncelle", Height = 36, Margin = new Thickness(2,0,2,0), FontWeight = FontWeights.Bold };
            btnUp.Click += (s, e) => UpdateRepairJob(); Grid.SetColumn(btnUp, 1); btnGrid.Children.Add(btnUp);
            var btnDel = new Button { Content = "Sil", Height = 36, Margin = new Thickness(4,0,0,0), FontWeight = FontWeights.Bold, Background = ParseBrush("#DC2626"), Foreground = Brushes.White, BorderThickness = new Thickness(0) };
            btnDel.Click += (s, e) => DeleteRepairJob(); Grid.SetColumn(btnDel, 2); btnGrid.Children.Add(btnDel);
            formPnl.Children.Add(btnGrid);

            // Fills the job grid, the part combo and, through RefreshCustomersList, the customer
            // combo created above.
            RefreshRepairsList();
        }

        /// <summary>
        /// Rebuilds the job grid, the part combo and both customer lists. The part combo always
        /// starts with the 'Yok (Sadece İşçilik)' text for work without a part, followed only by
        /// parts with Qty above zero, so a part whose stock reaches 0 drops out of the list.
        /// </summary>
        private void RefreshRepairsList()
        {
            // ServiceNo is ordered by length and then as text, so SRV-100000 stays above
            // SRV-99999.
            if (_repairsGrid is not null) { _repairsGrid.ItemsSource = null; _repairsGrid.ItemsSource = _db.Jobs.OrderByDescending(j => j.ServiceNo.Length).ThenByDescending(j => j.ServiceNo).ToList(); }
            if (_repPartCombo is not null) { _repPartCombo.Items.Clear(); _repPartCombo.Items.Add("Yok (Sadece İşçilik)"); foreach(var p in _db.Parts.Where(p => p.Qty > 0)) _repPartCombo.Items.Add(p); }
            // Called here so the repair customer combo follows customer changes made on the
            // customer screen.
            RefreshCustomersList();
        }

        /// <summary>
        /// Matches the lower-cased query against ServiceNo, Brand, Model and CustomerName. Results
        /// keep the same length-then-text ServiceNo order as the full list. For example, 'srv-1000'
        /// matches SRV-10001 through SRV-10009 and every longer number that starts with those
        /// digits.
        /// </summary>
        private void FilterRepairsList()
        {
            if (_repairsGrid is null) return;
            string q = _repSearchBox?.Text.Trim().ToLowerInvariant() ?? "";
            if (string.IsNullOrEmpty(q)) { _repairsGrid.ItemsSource = _db.Jobs.OrderByDescending(j => j.ServiceNo.Length).ThenByDescending(j => j.ServiceNo).ToList(); return; }
            _repairsGrid.ItemsSource = _db.Jobs.Where(j => j.ServiceNo.ToLowerInvariant().Contains(q) || j.Brand.ToLowerInvariant().Contains(q) || j.Model.ToLowerInvariant().Contains(q) || j.CustomerName.ToLowerInvariant().Contains(q)).OrderByDescending(j => j.ServiceNo.Length).ThenByDescending(j => j.ServiceNo).ToList();
        }

        /// <summary>
        /// An emptied selection leaves the form untouched. The customer combo is set to the
        /// Customer with the job's CustomerId; if that customer was deleted, the lookup gives null.
        /// The string combos are set straight from the stored text, so they select the item with
        /// the same text.
        /// </summary>
        private void RepairsGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_repairsGrid?.SelectedItem is not Job j) return;
            _selectedJob = j;
            if (_repCustomerCombo is not null) _repCustomerCombo.SelectedItem = _db.Customers.FirstOrDefault(c => c.Id == j.CustomerId);
            if (_repBrandInput is not null) _repBrandInput.Text = j.Brand;
            if (_repModelInput is not null) _repModelInput.Text = j.Model;
            if (_repSerialInput is not null) _repSerialInput.Text = j.SerialNo;
            if (_repColorInput is not null) _repColorInput.Text = j.Color;
            if (_repPassInput is not null) _repPassInput.Text = j.Password;
            if (_repAccessoryInput is not null) _repAccessoryInput.Text = j.Accessories;
            if (_repCosmeticCombo is not null) _repCosmeticCombo.SelectedItem = j.CosmeticCondition;
            if (_repIssueInput is not null) _repIssueInput.Text = j.IssueDescription;
            if (_repNotesInput is not null) _repNotesInput.Text = j.ServiceNotes;
            if (_repActionsInput is not null) _repActionsInput.Text = j.ActionsTaken;
            // Costs are written in the current culture's number format, the same format
            // double.TryParse in UpdateRepairJob reads back.
            if (_repLaborInput is not null) _repLaborInput.Text = j.LaborCost.ToString();
            if (_repPartCostInput is not null) _repPartCostInput.Text = j.PartsCost.ToString();
            // The part combo holds a string and Part objects, so the item is matched by its text.
            if (_repPartCombo is not null) _repPartCombo.SelectedItem = _repPartCombo.Items.Cast<object>().FirstOrDefault(i => i.ToString() == j.UsedParts);
            if (_repWarrantyCombo is not null) _repWarrantyCombo.SelectedItem = j.GuaranteeDuration;
            if (_repPaymentCombo is not null) _repPaymentCombo.SelectedItem = j.PaymentMethod;
            if (_repStatusCombo is not null) _repStatusCombo.SelectedItem = j.Status;
        }

        /// <summary>
        /// Requires a selected customer and non-blank brand and model. Other text defaults to
        /// empty, and to 'Temiz' when no cosmetic choice is made. New jobs always start as
        /// 'Bekliyor' with zero costs, no part and no warranty. ActionsTaken, the part combo, the
        /// costs, warranty, payment and status in the form are ignored here and only take effect
        /// through UpdateRepairJob.
        /// </summary>
        private void AddRepairJob()
        {
            var c = _repCustomerCombo?.SelectedItem as Customer;
            if (c is null) { MessageBox.Show("Lütfen servis için müşteri seçin.", "Hata"); return; }
            if (_repBrandInput is null || string.IsNullOrWhiteSpace(_repBrandInput.Text) || _repModelInput is null || string.IsNullOrWhiteSpace(_repModelInput.Text)) { MessageBox.Show("Cihaz Marka ve Model girmek zorunludur.", "Hata"); return; }

            // Generate Service No
            int max = 10000;
            // The next number is one above the highest existing SRV- number. With no jobs, or none
            // that can be parsed, the base of 10000 gives SRV-10001.
            if (_db.Jobs.Count > 0)
            {
                // The numbers are compared as numbers, so SRV-100000 counts above SRV-99999.
                max = _db.Jobs.Max(j => j.ServiceNo.StartsWith("SRV-") && int.TryParse(j.ServiceNo.Substring(4), out int num) ? num : (int?)null) ?? max;
            }
            // CreatedDate comes from the Job initializer at this moment, in dd.MM.yyyy HH:mm form.
            var j = new Job
            {
                ServiceNo = $"SRV-{max + 1}", CustomerId = c.Id, CustomerName = c.Name,
                Brand = _repBrandInput.Text.Trim(), Model = _repModelInput.Text.Trim(),
                SerialNo = _repSerialInput?.Text.Trim() ?? "", Color = _repColorInput?.Text.Trim() ?? "",
                Password = _repPassInput?.Text.Trim() ?? "", Accessories = _repAccessoryInput?.Text.Trim() ?? "",
                CosmeticCondition = _repCosmeticCombo?.SelectedItem?.ToString() ?? "Temiz",
                IssueDescription = _repIssueInput?.Text.Trim() ?? "Belirtilmedi", ServiceNotes = _repNotesInput?.Text.Trim() ?? "",
                Status = "Bekliyor"
            };
            // The dashboard is refreshed because the total and waiting counts change with a new
            // job.
            _db.Jobs.Add(j); SaveDatabase(); RefreshRepairsList(); UpdateDashboardMetrics();
            MessageBox.Show($"Cihaz kabul kaydı yapıldı!\n\nServis Fiş No: {j.ServiceNo}", "Başarılı");
        }

        /// <summary>
        /// Copies the whole form back onto the selected job, then applies the stock and cash side
        /// effects and refreshes every screen that can show them. Numbers that fail to parse store
        /// 0: a labor box holding 'abc' sets LaborCost to 0 without a message.
        /// </summary>
        private void UpdateRepairJob()
        {
            if (_selectedJob is null) { MessageBox.Show("Lütfen güncellenecek servis kaydını listeden seçin.", "Hata"); return; }
            // If no customer is selected in the combo, the job keeps its current customer.
            if (_repCustomerCombo?.SelectedItem is Customer c) { _selectedJob.CustomerId = c.Id; _selectedJob.CustomerName = c.Name; }
            if (_repBrandInput is not null) _selectedJob.Brand = _repBrandInput.Text.Trim();
            if (_repModelInput is not null) _selectedJob.Model = _repModelInput.Text.Trim();
            if (_repSerialInput is not null) _selectedJob.SerialNo = _repSerialInput.Text.Trim();
            if (_repColorInput is not null) _selectedJob.Color = _repColorInput.Text.Trim();
            if (_repPassInput is not null) _selectedJob.Password = _repPassInput.Text.Trim();
            if (_repAccessoryInput is not null) _selectedJob.Accessories = _repAccessoryInput.Text.Trim();
            if (_repCosmeticCombo is not null) _selectedJob.CosmeticCondition = _repCosmeticCombo.SelectedItem?.ToString() ?? "Temiz";
            if (_repIssueInput is not null) _selectedJob.IssueDescription = _repIssueInput.Text.Trim();
            if (_repNotesInput is not null) _selectedJob.ServiceNotes = _repNotesInput.Text.Trim();
            if (_repActionsInput is not null) _selectedJob.ActionsTaken = _repActionsInput.Text.Trim();
            // As with the customer combo, a cleared part combo keeps the stored part. A newly chosen
            // part is taken from stock, and the part it replaces goes back.
            if (_repPartCombo?.SelectedItem is object part && part.ToString() != _selectedJob.UsedParts)
            {
                // The old part is looked up by name, taking the first part with that name. For
                // example, moving a job from a part with Qty 4 to another with Qty 5 leaves them
                // at 5 and 4. Choosing the 'Yok' text returns the old part to stock and takes
                // nothing.
                if (_db.Parts.FirstOrDefault(p => p.Name == _selectedJob.UsedParts) is Part replaced) replaced.Qty++;
                if (part is Part used) used.Qty--;
                _selectedJob.UsedParts = part.ToString()!;
            }
            double.TryParse(_repLaborInput?.Text, out double labor);
            double.TryParse(_repPartCostInput?.Text, out double pcost);
            // Both costs are always overwritten, so blank boxes reset them to 0, and TotalCost
            // follows at once.
            _selectedJob.LaborCost = labor; _selectedJob.PartsCost = pcost;
            if (_repWarrantyCombo is not null) _selectedJob.GuaranteeDuration = _repWarrantyCombo.SelectedItem?.ToString() ?? "Yok";
            if (_repPaymentCombo is not null) _selectedJob.PaymentMethod = _repPaymentCombo.SelectedItem?.ToString() ?? "Nakit";
            
            // Read before the status is overwritten, so the move into 'Teslim Edildi' can be
            // detected.
            string oldStatus = _selectedJob.Status;
            if (_repStatusCombo is not null) _selectedJob.Status = _repStatusCombo.SelectedItem?.ToString() ?? "Bekliyor";

            // Handle cash transaction entry if status changed to 'Teslim Edildi'
            if (_selectedJob.Status == "Teslim Edildi" && oldStatus != "Teslim Edildi")
            {
                // DeliveryDate is set on each move into 'Teslim Edildi', so a job taken back and
                // delivered again gets a new date. The income amount is TotalCost at that moment:
                // 300 labor plus 2200 parts records 2500 with the job's payment method, and later
                // cost edits do not change that entry.
                _selectedJob.DeliveryDate = DateTime.Now.ToString("dd.MM.yyyy HH:mm");
                // Only delivery income carries a JobId, so a job delivered before already has its
                // entry and is not counted twice.
                if (!_db.Cash.Any(t => t.JobId == _selectedJob.Id)) _db.Cash.Add(new CashTransaction { JobId = _selectedJob.Id, Type = "Gelir (Tahsilat)", Method = _selectedJob.PaymentMethod, Amount = _selectedJob.TotalCost, Notes = $"{_selectedJob.ServiceNo} Fiş No Tahsilatı" });
            }

            // RefreshInventoryList and RefreshCashView are needed because a part change and a
            // delivery can change stock and cash.
            SaveDatabase(); RefreshRepairsList(); RefreshInventoryList(); RefreshCashView(); UpdateDashboardMetrics();
            MessageBox.Show("Servis/İş emri güncellendi.", "Başarılı");
        }

        /// <summary>
        /// Without a selection it returns silently. After a Yes it removes the job only; its cash
        /// entries and the stock of its used part are left as they are.
        /// </summary>
        private void DeleteRepairJob()
        {
            if (_selectedJob is null) return;
            if (MessageBox.Show($"'{_selectedJob.ServiceNo}' fiş nolu servis kaydını silmek istediğinize emin misiniz?", "Silme Onayı", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                _db.Jobs.Remove(_selectedJob); SaveDatabase(); RefreshRepairsList(); UpdateDashboardMetrics(); _selectedJob = null;
            }
        }

        /// <summary>
        /// Builds the inventory screen: a search box and name-sorted part grid on the left, and the
        /// part form, buttons and critical stock list on the right. It ends by filling the grid and
        /// alert list through RefreshInventoryList.
        /// </summary>
        public void BuildInventoryView(StackPanel panel)
        {
            panel.Children.Add(new TextBlock { Text = "Yedek Parça ve Stok Takibi", FontSize = 22, FontWeight = FontWeights.Bold, Foreground = Brushes.White, Margin = new Thickness(0,0,0,15) });

            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.8, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star), MinWidth = 360 });
            panel.Children.Add(grid);

            var leftPanel = new StackPanel { Margin = new Thickness(0,0,15,0) };
            Grid.SetColumn(leftPanel, 0); grid.Children.Add(leftPanel);

            var searchCard = CreateCard();
            var searchPanel = new StackPanel();
            searchCard.Child = searchPanel; leftPanel.Children.Add(searchCard);
            searchPanel.Children.Add(new TextBlock { Text = "Hızlı Parça Arama (Stok Adı / Kodu):", Foreground = Brushes.LightGray, Margin = new Thickness(0,0,0,6) });
            _invSearchBox = new TextBox { Height = 34, VerticalContentAlignment = VerticalAlignment.Center };
            _invSearchBox.TextChanged += (s, e) => FilterInventoryList();
            searchPanel.Children.Add(_invSearchBox);

            var gridCard = CreateCard();
            var gridPnl = new StackPanel();
            gridCard.Child = gridPnl; leftPanel.Children.Add(gridCard);

            _invGrid = new DataGrid { Height = 320, AutoGenerateColumns = false, CanUserAddRows = false, IsReadOnly = true,
                Background = ParseBrush("#0F172A"), BorderBrush = ParseBrush("#1E293B"), Foreground = Brushes.White, GridLinesVisibility = DataGridGridLinesVisibility.Horizontal, RowHeight = 34 };
            _invGrid.Columns.Add(new DataGridTextColumn { Header = "Stok Kodu", Binding = new System.Windows.Data.Binding("Code"), Width = 110 });
            _invGrid.Columns.Add(new DataGridTextColumn { Header = "Parça Tanımı", Binding = new System.Windows.Data.Binding("Name"), Width = new DataGridLength(1, DataGridLengthUnitType.Star) });
            _invGrid.Columns.Add(new DataGridTextColumn { Header = "Satış (TL)", Binding = new System.Windows.Data.Binding("SellPrice"), Width = 90 });
            _invGrid.Columns.Add(new DataGridTextColumn { Header = "Miktar", Binding = new System.Windows.Data.Binding("Qty"), Width = 80 });
            _invGrid.SelectionChanged += InvGrid_SelectionChanged;
            gridPnl.Children.Add(_invGrid);

            var rightPanel = new StackPanel();
            Grid.SetColumn(rightPanel, 1); grid.Children.Add(rightPanel);

            var formCard = CreateCard();
            var formPnl = new StackPanel();
            formCard.Child = formPnl; rightPanel.Children.Add(formCard);

            formPnl.Children.Add(new TextBlock { Text = "YEDEK PARÇA DETAYLARI", Foreground = AccentBrush, FontWeight = FontWeights.Bold, Margin = new Thickness(0,0,0,12) });
            _invCodeInput = AddInputRow(formPnl, "Stok Kodu:");
            _invNameInput = AddInputRow(formPnl, "Parça Adı / Model Uyum:");

            formPnl.Children.Add(new TextBlock { Text = "Parça Tipi:", Foreground = Brushes.LightGray, Margin = new Thickness(0,4,0,3) });
            _invTypeCombo = new ComboBox { Height = 32, Margin = new Thickness(0,0,0,8) };
            // Eight fixed types. Add and Update store 'Diğer' when none is chosen.
            _invTypeCombo.Items.Add("Ekran"); _invTypeCombo.Items.Add("Batarya"); _invTypeCombo.Items.Add("Şarj Soketi"); _invTypeCombo.Items.Add("Kamera"); _invTypeCombo.Items.Add("Hoparlör"); _invTypeCombo.Items.Add("Anakart"); _invTypeCombo.Items.Add("Kasa"); _invTypeCombo.Items.Add("Diğer");
            formPnl.Children.Add(_invTypeCombo);

            _invBuyInput = AddInputRow(formPnl, "Alış Fiyatı (TL):");
            _invSellInput = AddInputRow(formPnl, "Satış Fiyatı (TL):");
            _invQtyInput = AddInputRow(formPnl, "Mevcut Adet:");
            _invCriticalInput = AddInputRow(formPnl, "Kritik Uyarı Limiti:");

            var btnGrid = new Grid { Margin = new Thickness(0,10,0,0) };
            btnGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            btnGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            btnGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            var btnAdd = new Button { Content = "Parça Ekle", Height = 34, Margin = new Thickness(0,0,4,0), FontWeight = FontWeights.Bold, Background = AccentBrush, Foreground = Brushes.White, BorderThickness = new Thickness(0) };
            btnAdd.Click += (s, e) => AddInventoryPart(); Grid.SetColumn(btnAdd, 0); btnGrid.Children.Add(btnAdd);
            var btnUp = new Button { Content = "Güncelle", Height = 34, Margin = new Thickness(2,0,2,0), FontWeight = FontWeights.Bold };
            btnUp.Click += (s, e) => UpdateInventoryPart(); Grid.SetColumn(btnUp, 1); btnGrid.Children.Add(btnUp);
            var btnDel = new Button { Content = "Sil", Height = 34, Margin = new Thickness(4,0,0,0), FontWeight = FontWeights.Bold, Background = ParseBrush("#DC2626"), Foreground = Brushes.White, BorderThickness = new Thickness(0) };
            btnDel.Click += (s, e) => DeleteInventoryPart(); Grid.SetColumn(btnDel, 2); btnGrid.Children.Add(btnDel);
            formPnl.Children.Add(btnGrid);

            var alertCard = CreateCard();
            var alertPnl = new StackPanel();
            alertCard.Child = alertPnl; rightPanel.Children.Add(alertCard);
            alertPnl.Children.Add(new TextBlock { Text = "⚠ KRİTİK STOK ALARMLARI", Foreground = ParseBrush("#F59E0B"), FontWeight = FontWeights.Bold, Margin = new Thickness(0,0,0,8) });
            // A plain ListBox of strings, rewritten by RefreshInventoryList, not bound to the
            // parts.
            _invAlertList = new ListBox { Height = 100, Background = ParseBrush("#7F1D1D"), BorderBrush = ParseBrush("#B91C1C"), Foreground = Brushes.White };
            alertPnl.Children.Add(_invAlertList);

            RefreshInventoryList();
        }

        /// <summary>
        /// The grid shows all parts sorted by name, whatever the search box holds. A part is listed
        /// as critical when Qty is at or below CriticalLimit: Qty 2 with limit 2 is listed, Qty 3
        /// is not, and a part with both at 0 is listed too. When none qualify, a single placeholder
        /// line is shown.
        /// </summary>
        private void RefreshInventoryList()
        {
            if (_invGrid is not null) { _invGrid.ItemsSource = null; _invGrid.ItemsSource = _db.Parts.OrderBy(p => p.Name).ToList(); }
            if (_invAlertList is not null)
            {
                _invAlertList.Items.Clear();
                var critical = _db.Parts.Where(p => p.Qty <= p.CriticalLimit).ToList();
                if (critical.Count == 0) _invAlertList.Items.Add("Kritik stokta olan parça yok. Harika!");
                else foreach (var a in critical) _invAlertList.Items.Add($"🚨 {a.Name} - Kritik Seviyede! Kalan: {a.Qty} (Limit: {a.CriticalLimit})");
            }
        }

        /// <summary>
        /// An empty query shows all parts. Otherwise a part matches when the lower-cased query is a
        /// substring of its name or stock code.
        /// </summary>
        private void FilterInventoryList()
        {
            if (_invGrid is null) return;
            string q = _invSearchBox?.Text.Trim().ToLowerInvariant() ?? "";
            if (string.IsNullOrEmpty(q)) { _invGrid.ItemsSource = _db.Parts.OrderBy(p => p.Name).ToList(); return; }
            _invGrid.ItemsSource = _db.Parts.Where(p => p.Name.ToLowerInvariant().Contains(q) || p.Code.ToLowerInvariant().Contains(q)).OrderBy(p => p.Name).ToList();
        }

        /// <summary>
        /// Empty selection is ignored. The numbers are written with their default ToString, which
        /// the TryParse calls in UpdateInventoryPart read back in the same culture.
        /// </summary>
        private void InvGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_invGrid?.SelectedItem is not Part p) return;
            _selectedPart = p;
            if (_invCodeInput is not null) _invCodeInput.Text = p.Code;
            if (_invNameInput is not null) _invNameInput.Text = p.Name;
            if (_invTypeCombo is not null) _invTypeCombo.SelectedItem = p.PartType;
            if (_invBuyInput is not null) _invBuyInput.Text = p.BuyPrice.ToString();
            if (_invSellInput is not null) _invSellInput.Text = p.SellPrice.ToString();
            if (_invQtyInput is not null) _invQtyInput.Text = p.Qty.ToString();
            if (_invCriticalInput is not null) _invCriticalInput.Text = p.CriticalLimit.ToString();
        }

        /// <summary>
        /// Only the name is required. Invalid or empty numbers become 0 without a message, so a
        /// part added with blank quantity and limit starts at 0 and at once appears in the alert
        /// list. RefreshRepairsList follows so a part with stock shows up in the repair part combo.
        /// </summary>
        private void AddInventoryPart()
        {
            if (_invNameInput is null || string.IsNullOrWhiteSpace(_invNameInput.Text)) { MessageBox.Show("Parça adı girmek zorunludur.", "Hata"); return; }
            double.TryParse(_invBuyInput?.Text, out double b);
            double.TryParse(_invSellInput?.Text, out double s);
            int.TryParse(_invQtyInput?.Text, out int q);
            int.TryParse(_invCriticalInput?.Text, out int cl);
            // A code box that is missing or left blank gets the generated 8-character code.
            // Duplicate codes are accepted.
            var p = new Part { Code = _invCodeInput?.Text.Trim() is { Length: > 0 } code ? code : Guid.NewGuid().ToString("N").Substring(0,8).ToUpper(), Name = _invNameInput.Text.Trim(), PartType = _invTypeCombo?.SelectedItem?.ToString() ?? "Diğer", BuyPrice = b, SellPrice = s, Qty = q, CriticalLimit = cl };
            _db.Parts.Add(p); SaveDatabase(); RefreshInventoryList(); RefreshRepairsList();
            MessageBox.Show("Yedek parça kaydı eklendi.", "Başarılı");
        }

        /// <summary>
        /// Overwrites every field from the form. A number left blank or invalid stores 0, including
        /// Qty, and a blank stock code keeps the old code.
        /// </summary>
        private void UpdateInventoryPart()
        {
            if (_selectedPart is null) return;
            if (_invNameInput is null || string.IsNullOrWhiteSpace(_invNameInput.Text)) return;
            double.TryParse(_invBuyInput?.Text, out double b);
            double.TryParse(_invSellInput?.Text, out double s);
            int.TryParse(_invQtyInput?.Text, out int q);
            int.TryParse(_invCriticalInput?.Text, out int cl);
            _selectedPart.Code = _invCodeInput?.Text.Trim() is { Length: > 0 } code ? code : _selectedPart.Code;
            _selectedPart.Name = _invNameInput.Text.Trim();
            _selectedPart.PartType = _invTypeCombo?.SelectedItem?.ToString() ?? "Diğer";
            // The form's Qty overwrites the stored stock, including any change made by job edits
            // since this part was selected, because the form still holds the value loaded at
            // selection.
            _selectedPart.BuyPrice = b; _selectedPart.SellPrice = s; _selectedPart.Qty = q; _selectedPart.CriticalLimit = cl;
            // RefreshRepairsList rebuilds the part combo, so a part whose new Qty is 0 leaves it
            // and a restocked part comes back.
            SaveDatabase(); RefreshInventoryList(); RefreshRepairsList();
            MessageBox.Show("Parça stoğu güncellendi.", "Başarılı");
        }

        /// <summary>
        /// Without a selection it returns silently. Jobs that name the deleted part in UsedParts
        /// keep that text, and UpdateRepairJob then finds no part by that name to restock.
        /// </summary>
        private void DeleteInventoryPart()
        {
            if (_selectedPart is null) return;
            if (MessageBox.Show($"'{_selectedPart.Name}' parçasını silmek istediğinize emin misiniz?", "Silme Onayı", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                _db.Parts.Remove(_selectedPart); SaveDatabase(); RefreshInventoryList(); RefreshRepairsList(); _selectedPart = null;
            }
        }

        /// <summary>
        /// Builds the cash screen: a summary line and an entry grid on the left, and a form for
        /// manual entries on the right. It ends with RefreshCashView to fill both.
        /// </summary>
        public void BuildCashView(StackPanel panel)
        {
            panel.Children.Add(new TextBlock { Text = "Finans, Kasa ve Cari Gelir Takibi", FontSize = 22, FontWeight = FontWeights.Bold, Foreground = Brushes.White, Margin = new Thickness(0,0,0,15) });

            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.8, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star), MinWidth = 360 });
            panel.Children.Add(grid);

            var leftPanel = new StackPanel { Margin = new Thickness(0,0,15,0) };
            Grid.SetColumn(leftPanel, 0); grid.Children.Add(leftPanel);

            var summaryCard = CreateCard();
            _cashSummaryText = new TextBlock { Text = "Hesaplanıyor...", FontSize = 18, FontWeight = FontWeights.Bold, Foreground = Brushes.White };
            summaryCard.Child = _cashSummaryText; leftPanel.Children.Add(summaryCard);

            var gridCard = CreateCard();
            var gridPnl = new StackPanel();
            gridCard.Child = gridPnl; leftPanel.Children.Add(gridCard);

            _cashGrid = new DataGrid { Height = 300, AutoGenerateColumns = false, CanUserAddRows = false, IsReadOnly = true,
                Background = ParseBrush("#0F172A"), BorderBrush = ParseBrush("#1E293B"), Foreground = Brushes.White, GridLinesVisibility = DataGridGridLinesVisibility.Horizontal, RowHeight = 32 };
            _cashGrid.Columns.Add(new DataGridTextColumn { Header = "Tarih", Binding = new System.Windows.Data.Binding("Date"), Width = 110 });
            _cashGrid.Columns.Add(new DataGridTextColumn { Header = "Tür", Binding = new System.Windows.Data.Binding("Type"), Width = 130 });
            _cashGrid.Columns.Add(new DataGridTextColumn { Header = "Ödeme", Binding = new System.Windows.Data.Binding("Method"), Width = 100 });
            // '{0} TL' shows the raw double, for example 2500 as '2500 TL', while the summary line
            // uses N0 grouping.
            _cashGrid.Columns.Add(new DataGridTextColumn { Header = "Tutar", Binding = new System.Windows.Data.Binding("Amount") { StringFormat = "{0} TL" }, Width = 90 });
            _cashGrid.Columns.Add(new DataGridTextColumn { Header = "Açıklama", Binding = new System.Windows.Data.Binding("Notes"), Width = new DataGridLength(1, DataGridLengthUnitType.Star) });
            gridPnl.Children.Add(_cashGrid);

            var rightPanel = new StackPanel();
            Grid.SetColumn(rightPanel, 1); grid.Children.Add(rightPanel);

            var formCard = CreateCard();
            var formPnl = new StackPanel();
            formCard.Child = formPnl; rightPanel.Children.Add(formCard);

            formPnl.Children.Add(new TextBlock { Text = "YENİ KASA İŞLEMİ GİR", Foreground = AccentBrush, FontWeight = FontWeights.Bold, Margin = new Thickness(0,0,0,15) });

            formPnl.Children.Add(new TextBlock { Text = "İşlem Türü:", Foreground = Brushes.LightGray, Margin = new Thickness(0,0,0,5) });
            _cashTypeCombo = new ComboBox { Height = 34, Margin = new Thickness(0,0,0,10) };
            // These two texts are the only Type values the totals count as income or expense.
            _cashTypeCombo.Items.Add("Gelir (Tahsilat)"); _cashTypeCombo.Items.Add("Gider (Parça/Masraf)");
            formPnl.Children.Add(_cashTypeCombo);

            formPnl.Children.Add(new TextBlock { Text = "Ödeme Yöntemi:", Foreground = Brushes.LightGray, Margin = new Thickness(0,0,0,5) });
            _cashMethodCombo = new ComboBox { Height = 34, Margin = new Thickness(0,0,0,10) };
            _cashMethodCombo.Items.Add("Nakit"); _cashMethodCombo.Items.Add("Kredi Kartı"); _cashMethodCombo.Items.Add("Havale / EFT");
            formPnl.Children.Add(_cashMethodCombo);

            _cashAmountInput = AddInputRow(formPnl, "Tutar (TL):");
            _cashNotesInput = AddInputRow(formPnl, "Açıklama / Not:");

            var btnAdd = new Button { Content = "Kasa Kaydı Ekle", Height = 40, FontWeight = FontWeights.Bold, Background = AccentBrush, Foreground = Brushes.White, BorderThickness = new Thickness(0), Margin = new Thickness(0,10,0,0) };
            btnAdd.Click += (s, e) => AddCashEntry();
            formPnl.Children.Add(btnAdd);

            RefreshCashView();
        }

        /// <summary>
        /// Entries are listed newest date first. LINQ ordering is stable and Date has no time part,
        /// so entries from the same day keep their storage order.
        /// </summary>
        private void RefreshCashView()
        {
            // Date is a dd.MM.yyyy string, so it is read back as a date to order the entries.
            if (_cashGrid is not null) { _cashGrid.ItemsSource = null; _cashGrid.ItemsSource = _db.Cash.OrderByDescending(c => ParseStoredDate(c.Date)).ToList(); }
            // Entries whose Type matches neither text are still listed but counted in no total.
            double income = _db.Cash.Where(c => c.Type == "Gelir (Tahsilat)").Sum(c => c.Amount);
            double expense = _db.Cash.Where(c => c.Type == "Gider (Parça/Masraf)").Sum(c => c.Amount);
            double net = income - expense;
            // With 2500 income and 450 expense the line shows 2,500, 450 and a net of 2,050, with
            // separators from the current culture.
            if (_cashSummaryText is not null) _cashSummaryText.Text = $"Tahsilat: {income:N0} TL | Masraf/Gider: {expense:N0} TL | Net Kasa: {net:N0} TL";
        }

        /// <summary>
        /// Returns silently until both type and method are chosen; only a blank or unparsable
        /// amount gets a message. The amount is parsed with the current culture's separators.
        /// Manual entries keep an empty JobId, so they never match the delivery check in
        /// UpdateRepairJob, which compares against a job's Guid Id.
        /// </summary>
        private void AddCashEntry()
        {
            if (_cashTypeCombo?.SelectedItem is null || _cashMethodCombo?.SelectedItem is null || _cashAmountInput is null) return;
            if (string.IsNullOrWhiteSpace(_cashAmountInput.Text) || !double.TryParse(_cashAmountInput.Text, out double amt)) { MessageBox.Show("Lütfen geçerli bir tutar girin.", "Hata"); return; }
            // ToString on the selected items returns the item text, since both combos hold
            // strings.
            var t = new CashTransaction { Type = _cashTypeCombo.SelectedItem.ToString()!, Method = _cashMethodCombo.SelectedItem.ToString()!, Amount = amt, Notes = _cashNotesInput?.Text.Trim() ?? "" };
            _db.Cash.Add(t); SaveDatabase(); RefreshCashView(); UpdateDashboardMetrics();
            MessageBox.Show("Kasa hareketi başarıyla işlendi.", "Başarılı");
        }

        /// <summary>
        /// Builds the reports screen: a staff list with an add and update form on the left, and
        /// three report buttons on the right. It ends by filling the staff grid.
        /// </summary>
        public void BuildReportsView(StackPanel panel)
        {
            panel.Children.Add(new TextBlock { Text = "Raporlama & Personel Yönetim Paneli", FontSize = 22, FontWeight = FontWeights.Bold, Foreground = Brushes.White, Margin = new Thickness(0,0,0,15) });

            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.4, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star), MinWidth = 360 });
            panel.Children.Add(grid);

            var leftCol = new StackPanel { Margin = new Thickness(0,0,15,0) };
            Grid.SetColumn(leftCol, 0); grid.Children.Add(leftCol);

            var staffCard = CreateCard();
            var staffPnl = new StackPanel();
            staffCard.Child = staffPnl; leftCol.Children.Add(staffCard);

            staffPnl.Children.Add(new TextBlock { Text = "TEKNİK SERVİS PERSONEL LİSTESİ", Foreground = AccentBrush, FontWeight = FontWeights.Bold, Margin = new Thickness(0,0,0,10) });
            _staffGrid = new DataGrid { Height = 160, AutoGenerateColumns = false, CanUserAddRows = false, IsReadOnly = true,
                Background = ParseBrush("#0F172A"), BorderBrush = ParseBrush("#1E293B"), Foreground = Brushes.White, GridLinesVisibility = DataGridGridLinesVisibility.Horizontal, RowHeight = 32 };
            _staffGrid.Columns.Add(new DataGridTextColumn { Header = "Personel Adı", Binding = new System.Windows.Data.Binding("Name"), Width = new DataGridLength(1, DataGridLengthUnitType.Star) });
            _staffGrid.Columns.Add(new DataGridTextColumn { Header = "Görevi", Binding = new System.Windows.Data.Binding("Role"), Width = 130 });
            // The grid is read-only, so the checkbox column only displays Active; changes go
            // through the form and UpdateStaffMember.
            _staffGrid.Columns.Add(new DataGridCheckBoxColumn { Header = "Aktif", Binding = new System.Windows.Data.Binding("Active"), Width = 60 });
            _staffGrid.SelectionChanged += StaffGrid_SelectionChanged;
            staffPnl.Children.Add(_staffGrid);

            var formPnl = new StackPanel { Margin = new Thickness(0,10,0,0) };
            staffPnl.Children.Add(formPnl);
            _staffNameInput = AddInputRow(formPnl, "Personel Adı Soyadı:");
            formPnl.Children.Add(new TextBlock { Text = "Görevi / Rolü:", Foreground = Brushes.LightGray, Margin = new Thickness(0,4,0,3) });
            _staffRoleCombo = new ComboBox { Height = 32, Margin = new Thickness(0,0,0,8) };
            _staffRoleCombo.Items.Add("Baş Teknisyen"); _staffRoleCombo.Items.Add("Teknisyen"); _staffRoleCombo.Items.Add("Stajyer"); _staffRoleCombo.Items.Add("Kabul Görevlisi");
            formPnl.Children.Add(_staffRoleCombo);
            _staffActiveCheck = new CheckBox { Content = "Personel Aktif", Foreground = Brushes.White, IsChecked = true, Margin = new Thickness(0,5,0,8) };
            formPnl.Children.Add(_staffActiveCheck);

            var staffBtnGrid = new Grid();
            staffBtnGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            staffBtnGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            var btnAdd = new Button { Content = "Personel Ekle", Height = 32, Margin = new Thickness(0,0,4,0), FontWeight = FontWeights.Bold, Background = AccentBrush, Foreground = Brushes.White, BorderThickness = new Thickness(0) };
            btnAdd.Click += (s, e) => AddStaffMember(); Grid.SetColumn(btnAdd, 0); staffBtnGrid.Children.Add(btnAdd);
            var btnUp = new Button { Content = "Görevi Güncelle", Height = 32, Margin = new Thickness(4,0,0,0), FontWeight = FontWeights.Bold };
            btnUp.Click += (s, e) => UpdateStaffMember(); Grid.SetColumn(btnUp, 1); staffBtnGrid.Children.Add(btnUp);
            formPnl.Children.Add(staffBtnGrid);

            var rightPanel = new StackPanel();
            Grid.SetColumn(rightPanel, 1); grid.Children.Add(rightPanel);

            var reportsCard = CreateCard();
            var reportsPnl = new StackPanel();
            reportsCard.Child = reportsPnl; rightPanel.Children.Add(reportsCard);

            reportsPnl.Children.Add(new TextBlock { Text = "TEKNİK RAPORLAMA ÇIKTILARI", Foreground = AccentBrush, FontWeight = FontWeights.Bold, Margin = new Thickness(0,0,0,15) });
            // All three buttons call GenerateFakeReport, which writes the same fixed content and
            // differs only in the report name it appends and suggests as the file name.
            AddStyledButton(reportsPnl, "📊 Günlük Finans Kazanç Raporu (PDF)", (s, e) => GenerateFakeReport("Kasa Finans ve Gelir Analiz Raporu"));
            AddStyledButton(reportsPnl, "🔧 Teknisyen Onarım Performans Raporu (Excel)", (s, e) => GenerateFakeReport("Teknisyen Performans ve Onarım Raporu"));
            AddStyledButton(reportsPnl, "📱 En Çok Arızalanan Cihaz İstatistiği", (s, e) => GenerateFakeReport("Cihaz Arıza ve Yedek Parça İstatistik Raporu"));

            RefreshStaffList();
        }

        /// <summary>
        /// Staff are shown in storage order, unlike the name-sorted customer and part lists.
        /// </summary>
        private void RefreshStaffList()
        {
            if (_staffGrid is not null) { _staffGrid.ItemsSource = null; _staffGrid.ItemsSource = _db.StaffList.ToList(); }
        }

        /// <summary>
        /// Empty selection is ignored. A stored role that is not one of the four combo texts
        /// selects nothing.
        /// </summary>
        private void StaffGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_staffGrid?.SelectedItem is not Staff s) return;
            _selectedStaff = s;
            if (_staffNameInput is not null) _staffNameInput.Text = s.Name;
            if (_staffRoleCombo is not null) _staffRoleCombo.SelectedItem = s.Role;
            if (_staffActiveCheck is not null) _staffActiveCheck.IsChecked = s.Active;
        }

        /// <summary>
        /// Only the name is required. With no role chosen, 'Teknisyen' is stored. Active is true
        /// only when the box is checked, so an unset (null) checkbox stores false.
        /// </summary>
        private void AddStaffMember()
        {
            if (_staffNameInput is null || string.IsNullOrWhiteSpace(_staffNameInput.Text)) { MessageBox.Show("Personel Adı girmek zorunludur.", "Hata"); return; }
            var s = new Staff { Name = _staffNameInput.Text.Trim(), Role = _staffRoleCombo?.SelectedItem?.ToString() ?? "Teknisyen", Active = _staffActiveCheck?.IsChecked == true };
            _db.StaffList.Add(s); SaveDatabase(); RefreshStaffList();
            MessageBox.Show("Personel başarıyla listeye eklendi.", "Başarılı");
        }

        /// <summary>
        /// Both checks return silently, with no message. The form overwrites name, role and active
        /// flag on the selected record, and a role combo with no selection stores 'Teknisyen'.
        /// </summary>
        private void UpdateStaffMember()
        {
            if (_selectedStaff is null) return;
            if (_staffNameInput is null || string.IsNullOrWhiteSpace(_staffNameInput.Text)) return;
            _selectedStaff.Name = _staffNameInput.Text.Trim();
            if (_staffRoleCombo is not null) _selectedStaff.Role = _staffRoleCombo.SelectedItem?.ToString() ?? "Teknisyen";
            if (_staffActiveCheck is not null) _selectedStaff.Active = _staffActiveCheck.IsChecked == true;
            SaveDatabase(); RefreshStaffList();
            MessageBox.Show("Personel görevi güncellendi.", "Başarılı");
        }

        /// <summary>
        /// Writes a one-page PDF by hand. Objects 1 to 3 are the catalog, page tree and A4 page
        /// with two Helvetica fonts, and object 4 is the text stream. The xref offsets, the
        /// startxref value and the stream Length are counted in bytes of the written encoding.
        /// </summary>
        private void ExportJobFormPdf()
        {
            // Without a selected job it warns and stops before any dialog opens.
            if (_selectedJob is null) { MessageBox.Show("Lütfen PDF formu oluşturulacak servis kaydını seçin.", "Arıza Fişi Yazdır", MessageBoxButton.OK, MessageBoxImage.Warning); return; }
            // The suggested file name carries the ServiceNo, for example
            // Servis_Fisi_SRV-10001.pdf.
            var dlg = new SaveFileDialog { Filter = "PDF Belgeleri|*.pdf", FileName = $"Servis_Fisi_{_selectedJob.ServiceNo}.pdf", Title = "PDF Servis Kabul Fişi Yazdır" };
            if (dlg.ShowDialog() == true)
            {
                try
                {
                    var sb = new StringBuilder();
                    // The byte position at which each object starts, for the xref table.
                    var offsets = new List<int>();
                    // Each offset is the byte count of everything written so far, which is where
                    // the next object begins. The first is taken right after the header line.
                    sb.AppendLine("%PDF-1.4");
                    offsets.Add(Encoding.Default.GetByteCount(sb.ToString()));
                    sb.AppendLine("1 0 obj"); sb.AppendLine("<< /Type /Catalog /Pages 2 0 R >>"); sb.AppendLine("endobj");
                    offsets.Add(Encoding.Default.GetByteCount(sb.ToString()));
                    sb.AppendLine("2 0 obj"); sb.AppendLine("<< /Type /Pages /Kids [3 0 R] /Count 1 >>"); sb.AppendLine("endobj");
                    offsets.Add(Encoding.Default.GetByteCount(sb.ToString()));
                    // A MediaBox of 595 × 842 points is A4 size. F1 is the bold font for the title
                    // and the actions line, and F2 the regular font for the rest.
                    sb.AppendLine("3 0 obj"); sb.AppendLine("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 << /Type /Font /Subtype /Type1 /BaseFont /Helvetica-Bold >> /F2 << /Type /Font /Subtype /Type1 /BaseFont /Helvetica >> >> >> /Contents 4 0 R >>"); sb.AppendLine("endobj");
                    
                    var content = new StringBuilder();
                    // Td moves are relative to the previous line: 50 800 starts near the top left,
                    // and each 0 -20 steps 20 points down, so the customer line sits at y 760
                    // after the first 0 -40.
                    content.AppendLine("BT");
                    content.AppendLine("/F1 18 Tf"); content.AppendLine("50 800 Td");
                    content.AppendLine($"(SELROLIA SERVIS KABUL FORMU - {_selectedJob.ServiceNo}) Tj");
                    content.AppendLine("/F2 12 Tf"); content.AppendLine("0 -40 Td");
                    content.AppendLine($"(MUSTERI ADI: {EscapePdfText(_selectedJob.CustomerName)}) Tj");
                    content.AppendLine("0 -20 Td");
                    content.AppendLine($"(CIHAZ TANIMI: {EscapePdfText(_selectedJob.Brand)} {EscapePdfText(_selectedJob.Model)}) Tj");
                    content.AppendLine("0 -20 Td");
                    content.AppendLine($"(IMEI / SERI NO: {EscapePdfText(_selectedJob.SerialNo)}) Tj");
                    content.AppendLine("0 -20 Td");
                    content.AppendLine($"(KOZMETIK DURUM: {_selectedJob.CosmeticCondition}) Tj");
                    content.AppendLine("0 -20 Td");
                    content.AppendLine($"(ARIZA TANIMI: {EscapePdfText(_selectedJob.IssueDescription)}) Tj");
                    content.AppendLine("0 -30 Td");
                    content.AppendLine("/F1 12 Tf");
                    content.AppendLine($"(YAPILAN ISLEMLER: {EscapePdfText(_selectedJob.ActionsTaken)}) Tj");
                    content.AppendLine("/F2 12 Tf"); content.AppendLine("0 -20 Td");
                    content.AppendLine($"(SERVIS UCRETI: {_selectedJob.TotalCost} TL) Tj");
                    content.AppendLine("0 -20 Td");
                    content.AppendLine($"(GARANTI SURESI: {_selectedJob.GuaranteeDuration}) Tj");
                    content.AppendLine("0 -20 Td");
                    content.AppendLine($"(GUNCEL DURUM: {_selectedJob.Status}) Tj");
                    content.AppendLine("0 -40 Td");
                    content.AppendLine("(Cihaz sahibi yukaridaki bilgileri ve ariza tespit sartlarini onaylamistir.) Tj");
                    content.AppendLine("0 -30 Td");
                    content.AppendLine("(Imza / Firma Kase) Tj");
                    content.AppendLine("ET");

                    var ctStr = content.ToString();
                    // Length counts the bytes of the stream text, since job fields can hold
                    // characters that take more than one byte in the written encoding.
                    int len = Encoding.Default.GetByteCount(ctStr);
                    // Object 4's offset is taken after the page object is complete and before the
                    // object's own header.
                    offsets.Add(Encoding.Default.GetByteCount(sb.ToString()));
                    sb.AppendLine("4 0 obj"); sb.AppendLine($"<< /Length {len} >>"); sb.AppendLine("stream");
                    sb.Append(ctStr);
                    sb.AppendLine("endstream"); sb.AppendLine("endobj");

                    // The byte position of the xref keyword itself, which startxref must name.
                    int xref = Encoding.Default.GetByteCount(sb.ToString());
                    // '0 5' declares five entries: the required free entry 0 and the four object
                    // offsets. With AppendLine's CRLF line end on Windows, each entry line is 20
                    // bytes long, the fixed width of an xref entry.
                    sb.AppendLine("xref"); sb.AppendLine("0 5"); sb.AppendLine("0000000000 65535 f");
                    foreach (var offset in offsets) sb.AppendLine($"{offset:D10} 00000 n");
                    sb.AppendLine("trailer"); sb.AppendLine("<< /Size 5 /Root 1 0 R >>"); sb.AppendLine("startxref");
                    sb.AppendLine(xref.ToString()); sb.AppendLine("%%EOF");

                    // The file is written in the same encoding used to count the offsets; any
                    // other encoding would shift every offset the xref lists.
                    File.WriteAllText(dlg.FileName, sb.ToString(), Encoding.Default);
                    MessageBox.Show($"'{_selectedJob.ServiceNo}' fiş numaralı servis kabul formu PDF olarak başarıyla oluşturuldu!", "Servis Fişi Oluşturuldu", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (Exception ex) { MessageBox.Show("PDF oluşturma hatası: " + ex.Message, "Hata"); }
            }
        }

        /// <summary>
        /// Puts a backslash before each backslash and parenthesis, as a PDF literal string needs.
        /// </summary>
        private static string EscapePdfText(string text)
        {
            // Backslashes are doubled first, so the backslashes added before parentheses are not
            // doubled again. For example, a(b)c becomes a\(b\)c.
            return text.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
        }

        /// <summary>
        /// Builds the notice text and shows it with the customer's phone in a message box; this
        /// method sends nothing anywhere. If the customer no longer exists, the 'Müşteri Numarası
        /// Yok' text is shown instead of a phone.
        /// </summary>
        private void SendWhatsAppSimulated()
        {
            if (_selectedJob is null) { MessageBox.Show("Lütfen bildirim gönderilecek servis kaydını seçin.", "WhatsApp Bildirimi", MessageBoxButton.OK, MessageBoxImage.Warning); return; }
            var custPhone = _db.Customers.FirstOrDefault(c => c.Id == _selectedJob.CustomerId)?.Phone ?? "Müşteri Numarası Yok";
            string waMsg = $"Değerli Müşterimiz, {Environment.NewLine}{_selectedJob.Brand} {_selectedJob.Model} cihazınızın teknik servis işlemleri tamamlanmış olup güncel durumu '{_selectedJob.Status}' olarak güncellenmiştir. Net ücret: {_selectedJob.TotalCost} TL'dir. {Environment.NewLine}SelroLia Servis";
            MessageBox.Show($"Müşteri Telefonu: {custPhone}{Environment.NewLine}{Environment.NewLine}Gönderilen WhatsApp Mesajı:{Environment.NewLine}----------------------------------------{Environment.NewLine}{waMsg}", "WhatsApp Entegrasyon Simülatörü", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Refuses when GuaranteeDuration is 'Yok', which is also the default for every new job.
        /// Otherwise it shows the slip as a message box, with the job's CreatedDate as the warranty
        /// start rather than its DeliveryDate.
        /// </summary>
        private void PrintWarrantySlip()
        {
            if (_selectedJob is null) { MessageBox.Show("Lütfen garanti belgesi oluşturulacak servis kaydını seçin.", "Garanti Belgesi", MessageBoxButton.OK, MessageBoxImage.Warning); return; }
            if (_selectedJob.GuaranteeDuration == "Yok") { MessageBox.Show("Bu işleme ait bir garanti süresi tanımlanmamıştır. Lütfen önce servis düzenleyicisinden süreyi güncelleyin.", "Garanti Tanımsız", MessageBoxButton.OK, MessageBoxImage.Warning); return; }
            string firmaAd = "SelroLia Servis & Onarım A.Ş.";
            MessageBox.Show($"========================================{Environment.NewLine}             GARANTİ BELGESİ             {Environment.NewLine}========================================{Environment.NewLine}Firma: {firmaAd}{Environment.NewLine}Servis No: {_selectedJob.ServiceNo}{Environment.NewLine}Müşteri: {_selectedJob.CustomerName}{Environment.NewLine}Cihaz: {_selectedJob.Brand} {_selectedJob.Model}{Environment.NewLine}Seri No / IMEI: {_selectedJob.SerialNo}{Environment.NewLine}Yapılan İşlem: {_selectedJob.ActionsTaken}{Environment.NewLine}Garanti Başlangıç: {_selectedJob.CreatedDate}{Environment.NewLine}Garanti Süresi: {_selectedJob.GuaranteeDuration}{Environment.NewLine}----------------------------------------{Environment.NewLine}Sıvı teması, düşme ve kullanıcı hataları garanti kapsamı dışındadır.{Environment.NewLine}========================================", "Garanti Belgesi Basılıyor...", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Asks for a path and writes a fixed minimal PDF text followed by a 'Generated:' line with
        /// the report name, whichever filter is chosen; no data from _db goes into it. Spaces
        /// become underscores in the suggested name, so 'Cihaz Arıza ve Yedek Parça İstatistik
        /// Raporu' is offered as Cihaz_Arıza_ve_Yedek_Parça_İstatistik_Raporu.pdf.
        /// </summary>
        private void GenerateFakeReport(string rName)
        {
            var dlg = new SaveFileDialog { Filter = "Acrobat PDF (*.pdf)|*.pdf|Excel Sayfası (*.xlsx)|*.xlsx", FileName = $"{rName.Replace(" ", "_")}.pdf", Title = $"{rName} Kaydet" };
            if (dlg.ShowDialog() == true)
            {
                try { File.WriteAllText(dlg.FileName, "%PDF-1.4\n1 0 obj\n<< /Type /Catalog >>\nendobj\ntrailer\n<< /Size 1 >>\nstartxref\n0\n%%EOF\n\nGenerated: " + rName, Encoding.Default); MessageBox.Show($"'{rName}' başarıyla oluşturuldu ve diske kaydedildi.", "Rapor Hazır", MessageBoxButton.OK, MessageBoxImage.Information); }
                catch (Exception ex) { MessageBox.Show("Rapor oluşturulurken hata: " + ex.Message, "Hata"); }
            }
        }

        /// <summary>
        /// Same colours and corners as CreateStatusCard, but with wider padding and only a bottom
        /// margin, so cards stack vertically inside a StackPanel.
        /// </summary>
        private Border CreateCard()
        {
            return new Border
            {
                Background = ParseBrush("#111827"), BorderBrush = ParseBrush("#1E293B"), BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(8), Padding = new Thickness(18), Margin = new Thickness(0,0,0,12)
            };
        }

        /// <summary>
        /// Converts #RRGGBB text with BrushConverter. Any conversion failure falls back to RGB 15,
        /// 118, 110, which is #0F766E, the same colour as the accent.
        /// </summary>
        private static Brush ParseBrush(string hex)
        {
            try { return (Brush)new BrushConverter().ConvertFromString(hex)!; } catch { return new SolidColorBrush(Color.FromRgb(15, 118, 110)); }
        }

        /// <summary>
        /// Reads a stored dd.MM.yyyy date, with or without its HH:mm time, in the current culture,
        /// as it was written. Text in another form gives DateTime.MinValue and sorts as the oldest.
        /// </summary>
        private static DateTime ParseStoredDate(string text)
        {
            // A job's CreatedDate, written with a time, matches the first format, and a cash
            // entry's Date, written without one, matches the second.
            return DateTime.TryParseExact(text, new[] { "dd.MM.yyyy HH:mm", "dd.MM.yyyy" }, null, System.Globalization.DateTimeStyles.None, out var date) ? date : DateTime.MinValue;
        }

        /// <summary>
        /// ToString returns Name, which the repair customer combo displays. Id is a new
        /// 32-character Guid string on construction, replaced by the stored value on load, and jobs
        /// link to customers by it.
        /// </summary>
        public class Customer
        {
            public string Id { get; set; } = Guid.NewGuid().ToString("N");
            public string Name { get; set; } = "";
            public string Phone { get; set; } = "";
            public string Email { get; set; } = "";
            public string Address { get; set; } = "";
            public string Notes { get; set; } = "";
            public override string ToString() => Name;
        }

        /// <summary>
        /// ToString returns Name, which the part combo displays and Job.UsedParts stores, so
        /// UpdateRepairJob finds parts by name. Qty is changed both by the inventory form and by
        /// part changes on jobs.
        /// </summary>
        public class Part
        {
            public string Id { get; set; } = Guid.NewGuid().ToString("N");
            public string Code { get; set; } = "";
            public string Name { get; set; } = "";
            public string PartType { get; set; } = "";
            public double BuyPrice { get; set; }
            public double SellPrice { get; set; }
            public int Qty { get; set; }
            public int CriticalLimit { get; set; }
            public override string ToString() => Name;
        }

        /// <summary>
        /// Stores the customer's Id and a copy of the customer's name. Status, warranty and payment
        /// are plain strings compared by exact text elsewhere, and dates use the dd.MM.yyyy HH:mm
        /// form that ParseStoredDate reads. TotalCost has no setter and is recomputed from the two
        /// costs on each read.
        /// </summary>
        public class Job
        {
            public string Id { get; set; } = Guid.NewGuid().ToString("N");
            public string ServiceNo { get; set; } = "";
            public string CustomerId { get; set; } = "";
            public string CustomerName { get; set; } = "";
            public string Brand { get; set; } = "";
            public string Model { get; set; } = "";
            public string SerialNo { get; set; } = "";
            public string Color { get; set; } = "";
            public string Password { get; set; } = "";
            public string Accessories { get; set; } = "";
            public string CosmeticCondition { get; set; } = "";
            public string IssueDescription { get; set; } = "";
            public string ServiceNotes { get; set; } = "";
            public string ActionsTaken { get; set; } = "";
            public string UsedParts { get; set; } = "";
            public double LaborCost { get; set; }
            public double PartsCost { get; set; }
            public double TotalCost => LaborCost + PartsCost;
            public string Status { get; set; } = "Bekliyor";
            public string CreatedDate { get; set; } = DateTime.Now.ToString("dd.MM.yyyy HH:mm");
            public string DeliveryDate { get; set; } = "";
            public string GuaranteeDuration { get; set; } = "Yok";
            public string PaymentMethod { get; set; } = "Nakit";
        }

        /// <summary>
        /// JobId is empty for manual entries and holds a job's Id for delivery income. Date has no
        /// time part. The default Type 'Gelir' matches neither text the totals count, but both
        /// places that create entries set Type explicitly.
        /// </summary>
        public class CashTransaction
        {
            public string Id { get; set; } = Guid.NewGuid().ToString("N");
            public string JobId { get; set; } = "";
            public string Type { get; set; } = "Gelir";
            public string Method { get; set; } = "Nakit";
            public double Amount { get; set; }
            public string Date { get; set; } = DateTime.Now.ToString("dd.MM.yyyy");
            public string Notes { get; set; } = "";
        }

        /// <summary>
        /// ToString returns Name. New staff default to the 'Teknisyen' role and to active.
        /// </summary>
        public class Staff
        {
            public string Id { get; set; } = Guid.NewGuid().ToString("N");
            public string Name { get; set; } = "";
            public string Role { get; set; } = "Teknisyen";
            public bool Active { get; set; } = true;
            public override string ToString() => Name;
        }

        /// <summary>
        /// The root object written to and read from the JSON file; property names become the JSON
        /// keys, so renaming one leaves that list unread from existing files. Each list starts
        /// empty, so a file missing a key still loads with a usable empty list.
        /// </summary>
        public class DatabaseSchema
        {
            public List<Customer> Customers { get; set; } = new();
            public List<Part> Parts { get; set; } = new();
            public List<Job> Jobs { get; set; } = new();
            public List<CashTransaction> Cash { get; set; } = new();
            public List<Staff> StaffList { get; set; } = new();
        }
    }
}
