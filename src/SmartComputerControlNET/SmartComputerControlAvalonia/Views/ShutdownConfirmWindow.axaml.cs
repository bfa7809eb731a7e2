using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Threading;
using SmartComputerControlAvalonia.Services;

namespace SmartComputerControlAvalonia.Views
{
    /// <summary>
    /// Finestra di avviso con countdown che si auto-accetta allo scadere del tempo.
    /// L'utente puo' annullare premendo "Annulla" o uscire dalla finestra.
    /// </summary>
    public partial class ShutdownConfirmWindow : Window
    {
        private DispatcherTimer? _timer;
        private int _secondsLeft;
        private readonly int _totalSeconds;
        private readonly string _actionName;

        /// <summary>True se l'utente accetta / il timer scade -> l'azione (shutdown/restart) viene eseguita.</summary>
        public bool ShouldShutdown { get; private set; }

        // Flag per evitare doppia decisione (es. Close automatica + click annulla)
        private bool _decisionTaken;

        public ShutdownConfirmWindow() : this(30, null) { }

        public ShutdownConfirmWindow(int secondsBeforeShutdown, ParsedCommand? cmd = null)
        {
            InitializeComponent();
            _totalSeconds = secondsBeforeShutdown;
            _secondsLeft = secondsBeforeShutdown;

            // Testo dinamico basato sul tipo di comando
            _actionName = cmd?.DisplayName ?? "Spegnimento";
            bool isRestart = cmd?.Type == CommandType.Restart;
            string actionNoun = isRestart ? "riavvio" : "spegnimento";

            Title = _actionName + " in arrivo";

            HeaderTitle.Text = _actionName;

            HeaderSubtitle.Text = $"Comando di {actionNoun} remoto ricevuto";

            HintText.Text = $"Premi Annulla per impedire il {actionNoun}";

            ShutdownNowButton.Content = isRestart ? "Riavvia subito" : "Spegni subito";

            CountdownBar.Maximum = _totalSeconds;
            CountdownBar.Value = _secondsLeft;
            UpdateText();

            // Quando la finestra viene chiusa senza decisione esplicita (X, Alt+F4):
            // annulla per sicurezza.
            Closing += (_, _) =>
            {
                if (!_decisionTaken)
                {
                    _decisionTaken = true;
                    ShouldShutdown = false;
                    StopTimer();
                }
            };
        }

        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);
            StartTimer();
            // Porta la finestra in primo piano
            Activate();
        }

        private void StartTimer()
        {
            _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            _timer.Tick += (_, _) =>
            {
                _secondsLeft--;
                CountdownBar.Value = _secondsLeft;
                UpdateText();

                if (_secondsLeft <= 0)
                {
                    _decisionTaken = true;
                    ShouldShutdown = true; // timeout = spegnimento automatico
                    StopTimer();
                    Close();
                }
            };
            _timer.Start();
        }

        private void StopTimer()
        {
            _timer?.Stop();
            _timer = null;
        }

        private void UpdateText()
        {
            if (_secondsLeft == 1)
                CountdownText.Text = $"{_actionName} tra 1 secondo";
            else if (_secondsLeft <= 0)
                CountdownText.Text = $"{_actionName} in corso...";
            else
                CountdownText.Text = $"{_actionName} tra {_secondsLeft} secondi";
        }

        private void OnCancelClicked(object? sender, RoutedEventArgs e)
        {
            _decisionTaken = true;
            ShouldShutdown = false;
            StopTimer();
            Close();
        }

        private void OnShutdownNowClicked(object? sender, RoutedEventArgs e)
        {
            _decisionTaken = true;
            ShouldShutdown = true;
            StopTimer();
            Close();
        }
    }
}
