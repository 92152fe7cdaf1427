/*
 * Backs a dialog that creates a universe from a UID and a DMX size. Each UID assignment is checked
 * against the addressing manager for an existing universe with that UID. Approval passes to the
 * base class only when that check succeeded; otherwise an information box is shown instead.
 */
using AlbeDor.Global;
using AlbeDor.Model.Enums;
using AlbeDor.Model.LT;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Services;
using System.Collections.Generic;

namespace AlbeDor.ViewModel.DialogWindows
{
    public class AddUniverseVM : BaseDialogViewModel
    {
        public bool DmxSizeEditable { get; set; }

        #region - Fields -

        private DmxSizeTypes _dmxSize;

        #endregion

        #region - Constructor -

        private readonly IAddressingManager _addressingManager;
        private readonly IInteractionService _interactionService;

        public AddUniverseVM(IAddressingManager addressingManager,
                             IInteractionService interactionService)
        {
            _addressingManager = addressingManager;
            _interactionService = interactionService;
        }

        #endregion

        #region - Public & internal Properties and Indexers -

        private int _uId;
        private bool _isUIdValid;

        /// <summary>
        /// UID
        /// </summary>
        public int UId
        {
            get => _uId;
            set
            {
                // Validity is worked out before the value is stored and announced, so bindings see
                // the result for the new UID; until a UID is first set, the flag keeps its default
                // of false and approval is refused.
                IsUIdValid = !_addressingManager.UniverseUidExists(value); 
                _uId = value;
                NotifyPropertyChanged(nameof(UId));
            }
        }

        public bool IsUIdValid
        {
            get => _isUIdValid;
            set
            {
                _isUIdValid = value;
                NotifyPropertyChanged(nameof(IsUIdValid));
            }
        }

        /// <summary>
        /// Размерность Dmx
        /// </summary>
        public DmxSizeTypes DmxSize
        {
            get => _dmxSize;
            set
            {
                _dmxSize = value;
                NotifyPropertyChanged(nameof(DmxSize));
            }
        }

        /// <summary>
        /// A new list of all DmxSizeTypes values on each read, for binding as the choices.
        /// </summary>
        public List<DmxSizeTypes> DmxSizeTypes => Helper.GetEnumValues<DmxSizeTypes>();

        #endregion


        protected override void DoApprove()
        {
            // An invalid or never-set UID skips base approval and only shows the message below.
            if (IsUIdValid)
                base.DoApprove();
            else
            {
                _interactionService.ShowInformationBox(UI.Strings.Resources.UniverseExistError, UI.Strings.Resources.ApplicationName);
            }
        }

       
    }
}
