/*
 * Turns Android key-down events into InputKey records and hands them to one bound callback. Each
 * key-down first records the event's Shift and Caps Lock state. The key code is then mapped to a
 * character: letters by arithmetic, and digits, numpad keys and common symbols by a table. Any key
 * without a mapping is reported as a function key whose Value is the key code's name. A second
 * overload forwards a given string with no modifiers. Key-up events are ignored, and nothing is
 * sent while no callback is bound.
 */
using Android.Views;
using System;
using System.Collections.Generic;

namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Platforms.Android
{
    public class ScanKeyManager
    {
        /// <summary>
        /// These flags reflect only the most recent key-down event; they are overwritten on each
        /// one, not kept across events.
        /// </summary>
        bool mShift;
        bool mCap;

        /// <summary>
        /// A single callback slot: BindCallback replaces any earlier one, and UnBindCallback clears
        /// it.
        /// </summary>
        public Action<InputKey> mCallBack;
        readonly List<Keycode> mFunctionKeys = new() { Keycode.Enter, Keycode.Back, Keycode.Del };
        public ScanKeyManager()
        {
            mShift = false;
            mCap = false;
        }

        public void BindCallback(Action<InputKey> action)
        {
            mCallBack = action;
        }

        public void UnBindCallback()
        {
            mCallBack = null;
        }

        public void AnalysisKeyEvent(KeyEvent e)
        {
            // Only key-down events are handled, so each physical press yields at most one
            // callback.
            if (e.Action == KeyEventActions.Down)
            {
                CheckLetterStatus(e);
                var charValue = GetInputCode(e);
                // '\0' from GetInputCode means the key has no character mapping. For example,
                // Enter falls to the default case and is sent with IsFunctionKey set and Value
                // "Enter".
                if (charValue > 0)
                {
                    if (mCallBack != null)
                        mCallBack(new InputKey()
                        {
                            IsCapsLock = mCap,
                            IsShift = mShift,
                            Code = e.KeyCode,
                            Value = charValue.ToString()
                        });
                }
                else
                {
                    if (mCallBack != null)
                        mCallBack(new InputKey()
                        {
                            IsCapsLock = mCap,
                            IsShift = mShift,
                            Code = e.KeyCode,
                            Value = e.KeyCode.ToString(),
                            IsFunctionKey = true
                        });
                }
            }
        }

        /// <summary>
        /// Forwards an already-formed string, such as a multi-character value, with Keycode.Unknown
        /// and all modifier flags false.
        /// </summary>
        public void AnalysisKeyEvent(string specChar)
        {
            if (mCallBack != null)
                mCallBack(new InputKey
                {
                    IsCapsLock = false,
                    IsShift = false,
                    Code = Keycode.Unknown,
                    Value = specChar,
                    IsFunctionKey = false
                });
        }

        void CheckLetterStatus(KeyEvent e)
        {
            mShift = e.IsShiftPressed;
            mCap = e.IsCapsLockOn;
        }

        /// <summary>
        /// Letters depend on Keycode.A to Keycode.Z being contiguous. For example, C gives 97 + 2 =
        /// 'c' with no modifiers and 65 + 2 = 'C' if Shift or Caps Lock is on. Both together still
        /// give upper case.
        /// </summary>
        public char GetInputCode(KeyEvent e)
        {
            if (e.KeyCode >= Keycode.A && e.KeyCode <= Keycode.Z)
                return (char)((mShift || mCap ? 65 : 97) + (e.KeyCode - Keycode.A));
            else
                return GetKeyValue(e);
        }

        /// <summary>
        /// Top-row digits and symbols use a US-layout Shift mapping, while numpad keys ignore
        /// Shift.
        /// </summary>
        private char GetKeyValue(KeyEvent e)
        {
            switch (e.KeyCode)
            {
                //0-9
                case Keycode.Num0: return mShift ? ')' : '0';
                case Keycode.Num1: return mShift ? '!' : '1';
                case Keycode.Num2: return mShift ? '@' : '2';
                case Keycode.Num3: return mShift ? '#' : '3';
                case Keycode.Num4: return mShift ? '$' : '4';
                case Keycode.Num5: return mShift ? '%' : '5';
                case Keycode.Num6: return mShift ? '^' : '6';
                case Keycode.Num7: return mShift ? '&' : '7';
                case Keycode.Num8: return mShift ? '*' : '8';
                case Keycode.Num9: return mShift ? '(' : '9';
                //数字键盘上的 0-9
                case Keycode.Numpad0: return '0';
                case Keycode.Numpad1: return '1';
                case Keycode.Numpad2: return '2';
                case Keycode.Numpad3: return '3';
                case Keycode.Numpad4: return '4';
                case Keycode.Numpad5: return '5';
                case Keycode.Numpad6: return '6';
                case Keycode.Numpad7: return '7';
                case Keycode.Numpad8: return '8';
                case Keycode.Numpad9: return '9';
                //数字键盘上的 +-*/.
                case Keycode.NumpadSubtract: return '-';
                case Keycode.NumpadAdd: return '+';
                case Keycode.NumpadMultiply: return '*';
                case Keycode.NumpadDivide: return '/';
                case Keycode.NumpadDot: return '.';
                //常用的符号
                case Keycode.Minus: return mShift ? '_' : '-';
                case Keycode.Equals: return mShift ? '+' : '=';
                case Keycode.Grave: return mShift ? '~' : '`';
                case Keycode.Backslash: return mShift ? '|' : '\\';
                case Keycode.LeftBracket: return mShift ? '{' : '[';
                case Keycode.RightBracket: return mShift ? '}' : ']';
                case Keycode.Semicolon: return mShift ? ':' : ';';
                case Keycode.Apostrophe: return mShift ? '"' : '\'';
                case Keycode.Comma: return mShift ? '<' : ',';
                case Keycode.Period: return mShift ? '>' : '.';
                case Keycode.Slash: return mShift ? '?' : '/';
                case Keycode.Space: return ' ';
                // Any unmapped key returns '\0', which the caller reports as a function key.
                default: return '\0';
            }
        }
    }

    public class InputKey
    {
        public Keycode Code { get; set; }
        public string Value { get; set; }
        public bool IsShift { get; set; }
        public bool IsCapsLock { get; set; }
        public bool IsFunctionKey { get; set; }
    }
}
