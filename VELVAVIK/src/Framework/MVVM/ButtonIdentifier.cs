/*
 * Defines named dialog buttons whose identity survives copying. Each constructed or Create-made
 * instance is its own identity. WithDisplayText and WithDefault return MemberwiseClone copies that
 * keep a reference to that identity, so equality and hashing compare identity rather than text or
 * default option. For example, Yes_Default equals Yes even though its DefaultOption differs.
 */
namespace VELVAVIK.Framework.MVVM {
    using System;

    public class ButtonIdentifier {
        public static readonly ButtonIdentifier Yes = new ButtonIdentifier("_Ja");
        public static readonly ButtonIdentifier No = new ButtonIdentifier("_Nein");
        public static readonly ButtonIdentifier Ok = new ButtonIdentifier("_OK");
        public static readonly ButtonIdentifier Cancel = new ButtonIdentifier("_Abbrechen");

        public static readonly ButtonIdentifier Continue = new ButtonIdentifier("_Fortsetzen");
        public static readonly ButtonIdentifier Repeat = new ButtonIdentifier("_Wiederholen");
        public static readonly ButtonIdentifier Upload = new ButtonIdentifier("_Hochladen");
        public static readonly ButtonIdentifier Discard = new ButtonIdentifier("_Verwerfen");
        public static readonly ButtonIdentifier Delete = new ButtonIdentifier("_Löschen");
        public static readonly ButtonIdentifier Save = new ButtonIdentifier("_Speichern");



        /// <summary>
        /// These derived fields must stay below the fields they copy, because static initializers
        /// run in text order; moved above Yes or Ok, they would call WithDefault on null.
        /// </summary>
        public static readonly ButtonIdentifier Yes_Default = Yes.WithDefault(ButtonIdentifierOptions.Default);

        public static readonly ButtonIdentifier Ok_Default = Ok.WithDefault(ButtonIdentifierOptions.Default);

        public static readonly ButtonIdentifier Ok_Default_DefaultCancel = 
            Ok.WithDefault(ButtonIdentifierOptions.Default | ButtonIdentifierOptions.DefaultCancel);

        public static readonly ButtonIdentifier Cancel_DefaultCancel = 
            Cancel.WithDefault(ButtonIdentifierOptions.DefaultCancel);

        /// <summary>
        /// Points at the instance the constructor built; MemberwiseClone copies this reference, so
        /// all copies of one button share it.
        /// </summary>
        private readonly ButtonIdentifier _originalButtonIdentifier;

        private ButtonIdentifier(string displayText) {
            DisplayText = displayText ?? throw new ArgumentNullException(nameof(displayText));
            _originalButtonIdentifier = this;
        }

        public string DisplayText { get; private set; }

        public ButtonIdentifierOptions DefaultOption { get; private set; }

        /// <summary>
        /// Each call yields a new identity, so two buttons created with the same text are not
        /// equal.
        /// </summary>
        public static ButtonIdentifier Create(string displayText) {
            return new ButtonIdentifier(displayText);
        }

        public ButtonIdentifier WithDisplayText(string displayText) {
            // The clone keeps the source's identity and DefaultOption; only the text changes, and
            // a null text throws.
            var buttonIdentifier = MemberwiseClone() as ButtonIdentifier;
            buttonIdentifier.DisplayText = displayText ?? throw new ArgumentNullException(nameof(displayText));
            return buttonIdentifier;
        }

        public ButtonIdentifier WithDefault(ButtonIdentifierOptions @default) {
            var buttonIdentifier = MemberwiseClone() as ButtonIdentifier;
            // The given options replace any DefaultOption already on the source rather than being
            // combined with it.
            buttonIdentifier.DefaultOption = @default;
            return buttonIdentifier;
        }

        public static bool operator ==(ButtonIdentifier left, ButtonIdentifier right) {
            // Two nulls are equal, and a null left with a non-null right yields false through the
            // ?? fallback. Otherwise Equals decides, and it returns false for a null right.
            return left is not null || right is not null
                ? left?.Equals(right) ?? false
                : true;
        }

        public static bool operator !=(ButtonIdentifier left, ButtonIdentifier right) {
            return !(left == right);
        }

        public override bool Equals(object obj) {
            return ReferenceEquals(_originalButtonIdentifier, (obj as ButtonIdentifier)?._originalButtonIdentifier);
        }

        public override int GetHashCode() {
            // An original uses its object hash and each clone reuses its original's, so equal
            // buttons hash alike.
            return ReferenceEquals(this, _originalButtonIdentifier) ? base.GetHashCode() : _originalButtonIdentifier.GetHashCode();
        }
    }
}
