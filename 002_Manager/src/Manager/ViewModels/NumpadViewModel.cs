/*
 * Drives an on-screen numeric keypad that builds a decimal amount as text in DisplayAmount. When
 * Enter is pressed, it passes the parsed amount to AcceptCommand. Every button sends its Key
 * through NumericCommand. OnCoreCanExecuteKey decides from the current text whether that key is
 * allowed. OnExecuteNumericCommand checks the same rule again, edits the text and calls
 * ResetCommands, so each button's enabled state follows the new text. Input is limited to one
 * decimal separator and two fractional digits, and a zero amount is accepted only when
 * AllowZeroAmount is set. The button layout is created in OnImportsSatisfied, after the
 * localization service has been imported.
 */
using System;
using System.Globalization;
using System.Windows.Input;
using SharedLib;
using SkinInterfaces;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using Manager.Services;
using Manager.Views;
using SharedLib.ViewModels;

namespace Manager.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class NumpadViewModel : ItemsListViewModelBase<NumericButtonViewModel, NumpadView>,
                                   IPartImportsSatisfiedNotification
    {
        #region Fields

        private IExecutionChangedAwareCommand numericCommand;
        private string displayAmount;
        /// <summary>
        /// When true, Enter is allowed at a zero amount, skipping the AcceptCommand.CanExecute
        /// check that applies otherwise.
        /// </summary>
        private bool allowZeroAmount;

        #endregion Fields

        #region ImportingConstructor

        [ImportingConstructor]
        public NumpadViewModel(NumpadView view)
            : base(view)
        {
        }

        #endregion ImportingConstructor

        #region Imports

        [Import]
        private ILocalizationService LocalizationService { get; set; }

        #endregion Imports

        #region Properties

        [IgnorePropertyModification]
        public IExecutionChangedAwareCommand NumericCommand
        {
            get
            {
                // Created lazily on first access and then reused. Both its can-execute and its
                // execute delegates take the pressed Key as the parameter.
                return numericCommand ??
                       (numericCommand = new SimpleCommand<Key, Key>(OnCanExecuteNumericCommand, OnExecuteNumericCommand));
            }
        }

        [IgnorePropertyModification]
        public String DisplayAmount
        {
            get { return displayAmount; }
            protected set
            {
                SetProperty(ref displayAmount, value, () => DisplayAmount);
            }
        }

        [IgnorePropertyModification]
        public Boolean AllowZeroAmount
        {
            get { return allowZeroAmount; }
            set
            {
                SetProperty(ref allowZeroAmount, value, () => AllowZeroAmount);
            }
        }

        #endregion Properties

        #region Functions 

        private bool OnCanExecuteNumericCommand(Key key)
        {
            return OnCoreCanExecuteKey(key);
        }

        private void OnExecuteNumericCommand(Key key)
        {
            // Repeats the can-execute check, so a key that reaches this method while disabled
            // changes nothing.
            if (!OnCoreCanExecuteKey(key))
            {
                return;
            }
            String numeric = null;

            switch (key)
            {
                case Key.Delete:
                    // Clear resets the text to "0" rather than to empty.
                    DisplayAmount = "0";
                    break;

                case Key.Decimal:
                    // Starts from "0" when the text is blank, so pressing the separator first
                    // gives "0" followed by the separator.
                    DisplayAmount =
                        (String.IsNullOrWhiteSpace(DisplayAmount) ? "0" : DisplayAmount) +
                        CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                    break;

                case Key.Back:
                    // Only reachable with non-empty text, because at a blank or zero amount
                    // without a separator the guard rejects Back. A single remaining character
                    // such as "7" shortens to empty, which becomes "0".
                    var shortend = DisplayAmount.Substring(0, DisplayAmount.Length - 1);
                    DisplayAmount = String.IsNullOrWhiteSpace(shortend) ? "0" : shortend;
                    break;

                case Key.Return:
                    if (String.IsNullOrWhiteSpace(DisplayAmount))
                    {
                        DisplayAmount = "0";
                    }
                    // Uses the same culture as the input. Only the decimal point style is allowed,
                    // since digits and the separator are the only characters the keypad can add.
                    var amountToBeAccepted = Decimal.Parse(DisplayAmount,
                                        NumberStyles.AllowDecimalPoint,
                                        CultureInfo.CurrentCulture.NumberFormat);
                    AcceptCommand.Execute(amountToBeAccepted);
                    // The display is cleared to "0" after the amount has been handed over, ready
                    // for the next entry.
                    DisplayAmount = "0";
                    break;
                case Key.Add:
                    // The Add key stands for the "00" button and appends two zeros in one press.
                    numeric = "00";
                    break;
                case Key.D0:
                case Key.NumPad0:
                    numeric = "0";
                    break;
                case Key.D1:
                case Key.NumPad1:
                    numeric = "1";
                    break;
                case Key.D2:
                case Key.NumPad2:
                    numeric = "2";
                    break;
                case Key.D3:
                case Key.NumPad3:
                    numeric = "3";
                    break;
                case Key.D4:
                case Key.NumPad4:
                    numeric = "4";
                    break;
                case Key.D5:
                case Key.NumPad5:
                    numeric = "5";
                    break;
                case Key.D6:
                case Key.NumPad6:
                    numeric = "6";
                    break;
                case Key.D7:
                case Key.NumPad7:
                    numeric = "7";
                    break;
                case Key.D8:
                case Key.NumPad8:
                    numeric = "8";
                    break;
                case Key.D9:
                case Key.NumPad9:
                    numeric = "9";
                    break;
            }

            if (numeric != null)
            {
                // Digits replace a lone "0" instead of being appended to it, so "0" followed by 5
                // becomes "5", while "12" followed by the "00" button becomes "1200".
                DisplayAmount = (DisplayAmount == "0" ? "" : DisplayAmount) + numeric.ToString();
            }

            // Refreshes every button's enabled state for the new text.
            ResetCommands();
        }

        protected override void OnResetCommands()
        {
            base.OnResetCommands();
            NumericCommand?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Parses the current text (blank counts as 0) and reads how many fractional digits it
        /// already has. It then applies the rules in order: the zero-amount exceptions first, then
        /// digit limits, one separator only, and the Enter conditions. Text that fails to parse
        /// disables every key.
        /// </summary>
        protected virtual bool OnCoreCanExecuteKey(Key key)
        {
            Decimal amount;
            if (String.IsNullOrWhiteSpace(DisplayAmount))
            {
                amount = 0;
            }
            else if (!Decimal.TryParse(DisplayAmount,
                            NumberStyles.Currency,
                            CultureInfo.CurrentCulture.NumberFormat,
                            out amount))
            {
                return false;
            }

            //round to two after comma of the entered value only (have to ensure its only 2 digits)
            amount = decimal.Round(amount, 2, MidpointRounding.AwayFromZero);

            // Reads the scale byte of the decimal's flags word, which is the number of fractional
            // digits kept. For example, "12.5" gives 1 and "12.50" gives 2.
            var decimalValue = BitConverter.GetBytes(decimal.GetBits(amount)[3])[2];
            // Records whether a separator has already been typed, independent of the parsed value,
            // so "0." counts as having one.
            var initializedWithComma = (DisplayAmount != null &&
                                        DisplayAmount.Contains(
                                            CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));

            if (amount == 0)
            {
                // At zero with a separator, Back and Clear stay available. A further 0 is allowed
                // while fewer than two fractional digits exist, so "0.0" may become "0.00" but not
                // go beyond that.
                if (initializedWithComma)
                {
                    switch (key)
                    {
                        case Key.Back:
                        case Key.Delete:
                            return true;

                        case Key.D0:
                        case Key.NumPad0:
                            if (decimalValue < 2)
                            {
                                return true;
                            }
                            break;
                    }
                }
                // This shortcut runs before the AcceptCommand check in the general switch.
                if (AllowZeroAmount && (key == Key.Return))
                {
                    return true;
                }
                // At zero, keys that would only erase or add leading zeros, and Enter, are
                // disabled. Digits 1 to 9 and the separator fall through to the general rules.
                switch (key)
                {
                    case Key.Back:
                    case Key.Return:
                    case Key.Delete:
                    case Key.D0:
                    case Key.NumPad0:
                    case Key.Add:
                        return false;
                }
            }

            switch (key)
            {
                case Key.D0:
                case Key.D1:
                case Key.D2:
                case Key.D3:
                case Key.D4:
                case Key.D5:
                case Key.D6:
                case Key.D7:
                case Key.D8:
                case Key.D9:
                case Key.NumPad0:
                case Key.NumPad1:
                case Key.NumPad2:
                case Key.NumPad3:
                case Key.NumPad4:
                case Key.NumPad5:
                case Key.NumPad6:
                case Key.NumPad7:
                case Key.NumPad8:
                case Key.NumPad9:
                case Key.Add:
                    // Once two fractional digits exist, every digit and the "00" button are
                    // disabled. For example, "3.25" accepts no more digits, while "3.2" still
                    // accepts one.
                    if (decimalValue >= 2)
                    {
                        return false;
                    }
                    break;

                case Key.Decimal:
                    // The separator is allowed only while none has been typed yet.
                    return DisplayAmount == null || !initializedWithComma;

                case Key.Return:
                    // Enter also depends on whether AcceptCommand can run, and a non-positive
                    // amount is refused here.
                    if (!AcceptCommand.CanExecute(decimal.Zero))
                    {
                        return false;
                    }
                    if (amount <= 0)
                    {
                        return false;
                    }
                    return true;
            }

            return true;
        }

        private bool IsNumricKey(Key key)
        {
            // Relies on D0 to D9 and NumPad0 to NumPad9 each being contiguous ranges in the Key
            // enumeration.
            return ((key >= Key.D0 && key <= Key.D9) || (key >= Key.NumPad0 && key <= Key.NumPad9));
        }

        private bool IsZeroNumericKey(Key key)
        {
            return (key == Key.D0 || key == Key.NumPad0);
        }
        #endregion Functions

        public void OnImportsSatisfied()
        {
            // Runs after MEF has satisfied the imports, which is why the localized button captions
            // can be fetched here rather than in the constructor.
            var clearTxt = LocalizationService.Loc("NUMPAD_CLEAR");
            var enterTxt = LocalizationService.Loc("NUMPAD_ENTER");

            // Lays out a grid with digits 7 to 9, 4 to 6 and 1 to 3 in rows 0 to 2 and 0, "00" and
            // the separator in row 3. Clear spans rows 0 to 1 and Enter spans rows 2 to 3 in
            // column 3, and Enter is the default button.
            var models = new List<NumericButtonViewModel>
            {
                new NumericButtonViewModel {Row = 0, Column = 0, Key = Key.NumPad7, DisplayValue = "7"},
                new NumericButtonViewModel {Row = 0, Column = 1, Key = Key.NumPad8, DisplayValue = "8"},
                new NumericButtonViewModel {Row = 0, Column = 2, Key = Key.NumPad9, DisplayValue = "9"},
                new NumericButtonViewModel {Row = 1, Column = 0, Key = Key.NumPad4, DisplayValue = "4"},
                new NumericButtonViewModel {Row = 1, Column = 1, Key = Key.NumPad5, DisplayValue = "5"},
                new NumericButtonViewModel {Row = 1, Column = 2, Key = Key.NumPad6, DisplayValue = "6"},
                new NumericButtonViewModel {Row = 2, Column = 0, Key = Key.NumPad1, DisplayValue = "1"},
                new NumericButtonViewModel {Row = 2, Column = 1, Key = Key.NumPad2, DisplayValue = "2"},
                new NumericButtonViewModel {Row = 2, Column = 2, Key = Key.NumPad3, DisplayValue = "3"},
                new NumericButtonViewModel {Row = 3, Column = 0, Key = Key.NumPad0, DisplayValue = "0"},
                new NumericButtonViewModel
                {
                    Row = 3,
                    Column = 1,
                    Key = Key.Add,
                    DisplayValue = "00"
                },
                new NumericButtonViewModel
                {
                    Row = 3,
                    Column = 2,
                    Key = Key.Decimal,
                    DisplayValue = CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator
                },
                new NumericButtonViewModel
                {
                    Row = 0,
                    Column = 3,
                    RowSpan = 2,
                    Key = Key.Delete,
                    DisplayValue = clearTxt
                },
                new NumericButtonViewModel
                {
                    Row = 2,
                    Column = 3,
                    RowSpan = 2,
                    Key = Key.Return,
                    DisplayValue = enterTxt,
                    IsDefault = true
                }
            };

            AddRange(models);
        }
    }
}
