/*
 * A WinForms text box that accepts only text `decimal.Parse` can read, keeps a nullable decimal
 * value bounded by `Min` and `Max`, and shows it with a chosen count of decimals. `OnTextChanged`
 * rejects an unparsable edit by restoring the last accepted text. Pressing Return, or reading
 * `Value`, parses the text, clamps it, stores it and raises `ValueChanged` when it differs.
 * Leaving the box reformats the text. Each programmatic `Text` assignment is wrapped in
 * `fChangingText` so `OnTextChanged` skips its check then.
 */
using System;
using System.Windows.Forms;

namespace EvtaVel.Controls
{
    public class NumericBox : TextBox
    {
        /// <summary>
        /// Last text that parsed, put back when an edit fails to parse; it starts unset.
        /// </summary>
        string sInhalt;
        decimal _Min = decimal.MinValue;
        decimal _Max = decimal.MaxValue;
        /// <summary>
        /// -1 yields an empty format string, so the value is shown with default decimal formatting.
        /// </summary>
        int _decimals = -1;

        bool fChangingText = false;

        public int Decimals
        {
            get { return _decimals; }
            set
            {
                _decimals = value;
                fChangingText = true;
                Text = ToString();
                fChangingText = false;
            }
        }

        public decimal Min
        {
            get { return _Min; }
            set
            {
                // A `Min` at or above `Max` is silently ignored, so `Min` stays below `Max`; an
                // accepted bound re-clamps the current value.
                if (value >= _Max)
                    return;
                _Min = value;
                Value = Limit(Value);
            }
        }
        public decimal Max
        {
            get { return _Max; }
            set
            {
                if (value <= _Min)
                    return;
                _Max = value;
                Value = Limit(Value);
            }
        }

        /// <summary>
        /// Null passes through unchanged; with `Min` 0 and `Max` 10, 12.5 becomes 10 and -3 becomes
        /// 0.
        /// </summary>
        decimal? Limit(decimal? value)
        {
            if (value != null)
            {
                if (value < _Min && value != null)
                    value = _Min;
                if (value > _Max && value != null)
                    value = _Max;
            }
            return value;
        }
        protected override void OnTextChanged(EventArgs e)
        {
            if (fChangingText)
                return;
            if (!DesignMode)
            {
                try
                {
                    // An empty box also fails to parse, so deleting every character or typing a
                    // lone "-" is reverted.
                    decimal.Parse(Text);
                }
                catch (Exception ex)
                {
                    fChangingText = true;
                    Text = sInhalt;
                    fChangingText = false;
                    return;
                }
                sInhalt = Text;
            }
            base.OnTextChanged(e);
        }
        public event EventHandler ValueChanged;
        decimal? _Value = 0;

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            fChangingText = true;
            Text = ToString();
            fChangingText = false;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Return)
                CheckValueChanged();
        }
        decimal? CheckValueChanged()
        {
            decimal d;
            try
            {
                d = decimal.Parse(Text);
            }
            catch
            {
                return null;
            }
            // `Limit` of a non-null value is never null, so `.Value` is read directly.
            decimal b = Limit(d).Value;   // hier sind die Grenzen fest gelegt
            if (b != _Value)
            {
                _Value = b;  // der begrenzte Wert wird gespeichert, auch wenn eine beliebige Zahl ausserhalb übergeben wird
                if (ValueChanged != null)
                    ValueChanged(this, new EventArgs());
            }
            // When clamping changed the number, assigning `Value` rewrites the text; with `Max`
            // 10, typing 15 and pressing Return stores 10 and shows "10".
            if (d != b)
                Value = d;
            return _Value;
        }
        public decimal? Value
        {
            get
            {
                try
                {
                    // Each read re-parses the current text, so reading `Value` can itself raise
                    // `ValueChanged`.
                    CheckValueChanged();
                }
                catch (Exception ex)
                {
                    return null;
                }
                return _Value;
            }
            set
            {
                // Outside design mode every assignment is applied; a null value leaves the text as
                // it is.
                if (!DesignMode || value != _Value)
                {
                    fChangingText = true;
                    _Value = Limit(value);
                    if (_Value != null)
                        Text = _ToString(_Value);
                    fChangingText = false;
                }
            }
        }

        string _ToString(decimal? X)
        {
            if (X == null)
                return Text;
            // `Decimals` 2 builds "0.00", so 3.14159 shows as "3.14"; `Decimals` 0 builds "0".
            string sFormat = "0";
            if (_decimals >= 0)
            {
                if (_decimals > 0)
                    sFormat += ".";
                for (int i = 0; i < _decimals; i++)
                    sFormat += "0";
            }
            else sFormat = "";
            return X.Value.ToString(sFormat);
        }

        public override string ToString()
        {
            // Goes through the `Value` getter, which parses and stores the text before formatting.
            if (Value == null)
                return Text;
            string sFormat = "0";
            if (_decimals >= 0)
            {
                if (_decimals > 0)
                    sFormat += ".";
                for (int i = 0; i < _decimals; i++)
                    sFormat += "0";
            }
            else sFormat = "";
            return _Value.Value.ToString(sFormat);
        }
    }
}
