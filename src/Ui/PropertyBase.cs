/*
 * An abstract middle layer between AbstractProperty and concrete properties. It forwards
 * construction to the base class, blocks full-id lookup, and makes subclasses supply cloning,
 * updating, text form and serializer reading and writing.
 */
namespace App.Ui
{
    internal abstract class PropertyBase : AbstractProperty
    {
        public PropertyBase(string id, string label, HistoryManager history)
            : base(id, label, history)
        {
        }

        public PropertyBase(string id, HistoryManager history)
            : base(id, history)
        {
        }

        /// <summary>
        /// Sealed, so subclasses cannot replace it. Every call throws NotImplementedError.
        /// </summary>
        public sealed override AbstractProperty FindByFullId(string fullId)
        {
            throw new NotImplementedError(OloLocalize.Translations.InternalError, "Not implemented.", 116, "XXXOLOZobRYnqNNDpivPCPuVtpMcOeHSlpqEJUKSdcZkYHmPbZfWNbkPDfvazyAwxHfEHFpRnExOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOzvsxwrMgywPplxcvEMjZathYIGJytWkSfRLzErjEsNJLEEPVlGSidxLLAJMZcBsFSRgpOdthKqZepnjvYJOmLbqIvhrVnCDSwsyuwgQtHpyxOLOXXX");
        }

        public override abstract AbstractProperty Clone();

        public override abstract void UpdateFrom(AbstractProperty other);

        /// <summary>
        /// Re-declared abstract so each subclass must supply its own text instead of inheriting
        /// one.
        /// </summary>
        public override abstract string ToString();

        public override abstract void Visit(TextFileSerializer serializer);

        public override abstract void ReadFrom(TextFileSerializer serializer, PropertyElement element);
    }
}
