/*
 * Composite validator that holds field, group and record validators for one EntityValidator and
 * runs them in insertion order. Validate asks each child in turn, passes each the same error
 * callback, and adds up the error counts they return. The Add methods create or attach children
 * and link them to the shared EntityValidator, and removing a record validator clears that link
 * again. Because the collection is itself an IValidator, it can sit in another validator list,
 * where its Field is null.
 */
namespace WelmeLio.Core.Text.Validation.EntityValidation
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    using Interfaces;

    public class ValidatorCollection<TRecord, TField> : IValidator<TRecord, TField>, IEnumerable<IValidator<TRecord, TField>>
        where TField : class
    {
        /// <summary>
        /// Owner given to the internal constructor; it resolves field names and is handed to every
        /// child created or attached here.
        /// </summary>
        private readonly EntityValidator<TRecord, TField>                     _entityValidator;
        private readonly List<IValidator<TRecord, TField>>                    _listValidators = new List<IValidator<TRecord, TField>>();

        internal ValidatorCollection(EntityValidator<TRecord, TField> entityValidator)
        {
            _entityValidator = entityValidator;
        }

       #region IValidator<TRecord> Members

        /// <summary>
        /// TField is a reference type, so this is always null; Remove(TField) with null therefore
        /// also removes any nested collection.
        /// </summary>
        public TField Field => default;

        protected EntityValidator<TRecord, TField> Validator => _entityValidator;

        #endregion

      #region Properties

        public int Count => _listValidators.Count;

        /// <summary>
        /// Indices follow insertion order; an index outside 0 to Count-1 makes the list throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public IValidator<TRecord, TField> this[int intIndex] => _listValidators[intIndex];

        #endregion

        // A ValidatorCollection is well-suited to be enumerated -- implement IEnumberable
        #region Public Standard Methods

        public IEnumerator<IValidator<TRecord, TField>> GetEnumerator()
        {
            return _listValidators.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _listValidators.GetEnumerator();
        }

        #endregion

        #region Public Methods

        public EntityFieldValidator<TRecord, TField> AddField(string strName, IValidationRule validationRule)
        {
            EntityFieldValidator<TRecord, TField> efvField = null;
            // The name is resolved through the owning EntityValidator. An unknown name gives null:
            // nothing is added and null is returned, so callers must check the result.
            TField                                fieldResolved = _entityValidator.ResolveFieldName(strName);

            // Only add validators for named fields that we could actually resolve
            if (fieldResolved != null)
            {
                efvField = new EntityFieldValidator<TRecord, TField>(_entityValidator,
                                                                     fieldResolved,
                                                                     validationRule);
                _listValidators.Add(efvField);
            }

            return efvField;
        }

        public EntityGroupValidator<TRecord, TField> AddGroup(EntityGroupValidator<TRecord, TField>.Operation groupOperation)
        {
            // The new group is added before it is returned, so it takes part in Validate even if
            // the caller does nothing more with it.
            EntityGroupValidator<TRecord, TField> egvGroup = new EntityGroupValidator<TRecord, TField>(_entityValidator,
                                                                 groupOperation);

            _listValidators.Add(egvGroup);

            return egvGroup;
        }

        public void AddRecord(EntityRecordValidator<TRecord, TField> entityRecordValidator)
        {
            // The EntityRecordValidator is part of a single EntityValidator, and must respond to messages.
            entityRecordValidator.EntityValidator = _entityValidator;

            _listValidators.Add(entityRecordValidator);
        }

        /// <summary>
        ///   Remove the validator from the list.
        /// </summary>
        public void Remove(IValidator<TRecord, TField> validatorRemove)
        {
            // If it's a RecordValidator, also unsubscribe.
            if (validatorRemove is EntityRecordValidator<TRecord, TField> erv)
            {
                // The link is cleared before removal, whether or not the item is in the list;
                // List.Remove then drops only the first occurrence.
                erv.EntityValidator = null;
            }

            _listValidators.Remove(validatorRemove);
        }

        /// <summary>
        ///   Remove the validator from the list.
        /// </summary>
        public void Remove(TField tField)
        {
            int intIndex = 0;

            // The index only advances when nothing was removed, so neighbouring matches are all
            // caught. With fields [A, A, B] and A removed, the list goes to [A, B], then [B], then
            // the loop stops. The == comparison on a class type parameter is reference equality,
            // unlike the Equals used by FieldValidators.
            while (intIndex < _listValidators.Count)
            {
                if (_listValidators[intIndex].Field == tField)
                {
                    _listValidators.RemoveAt(intIndex);
                }
                else
                {
                    ++intIndex;
                }
            }
        }

        /// <summary>
        ///   Remove all validators from the list.
        /// </summary>
        public void Clear()
        {
            _listValidators.Clear();
        }

        #endregion

        #region IValidator<TRecord> Methods

        public int Validate(TRecord tRecord)
        {
            // Passes a null callback, which each child then receives unchanged.
            return Validate(tRecord, null);
        }

        public virtual int Validate(TRecord tRecord, Action<IValidationFailure<TField>> actOnError)
        {
            int intErrors = 0;

            foreach (IValidator<TRecord, TField> vValidator in _listValidators)
            {
                // Child results are summed, so children returning 0, 2 and 1 give 3. The list must
                // not change during this loop, or its enumerator throws InvalidOperationException.
                intErrors += vValidator.Validate(tRecord, actOnError);
                // zero on success, non-zero for failure
            }

            return intErrors;
        }

        #endregion

        #region Non-Standard Methods

        /// <summary>
        /// Lazy: the list is walked only as the result is enumerated, so adding or removing
        /// validators during enumeration makes the list enumerator throw. Only direct
        /// EntityFieldValidator children are searched, not validators held inside other children,
        /// and fields are matched with Equals.
        /// </summary>
        public IEnumerable<EntityFieldValidator<TRecord, TField>> FieldValidators(TField tField)
        {
            foreach (IValidator<TRecord, TField> vValidator in _listValidators)
            {
                EntityFieldValidator<TRecord, TField> efvField = vValidator as EntityFieldValidator<TRecord, TField>;

                if (efvField != null)
                {
                    if (Equals(efvField.Field, tField))
                    {
                        yield return efvField;
                    }
                }
            }
        }

        #endregion
    }
}
