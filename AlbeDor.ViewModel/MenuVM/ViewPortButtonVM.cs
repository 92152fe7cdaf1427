/*
 * Keeps a viewport layout selector and the room manager's layout in step in both directions.
 * _layoutTypes maps selector indices 0 through 11 to layout types. A command from the view sets
 * the index and pushes the matching layout to the room manager. The room manager's ViewPortChanged
 * event maps the layout back to an index, and the equality checks on both paths stop a change from
 * bouncing back.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Model.Rooms;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Enums;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.ViewModel.MenuVM
{
    public class ViewPortButtonVM : BaseButtonVM
    {
        private readonly IRoomManager _roomManager;

        private int _selectedIndex;

        /// <summary>
        /// The key is the selector index. For example, index 4 selects TwoPanesVertical.
        /// </summary>
        private Dictionary<int, ViewportsLayoutType> _layoutTypes = new()
        {
            {0 , ViewportsLayoutType.OnePane},
            {1 , ViewportsLayoutType.SingleScene2D},
            {2 , ViewportsLayoutType.SingleInformationAndMesh},
            {3 , ViewportsLayoutType.TwoPanesHorizontal},
            {4 , ViewportsLayoutType.TwoPanesVertical},
            {5 , ViewportsLayoutType.TreePanes2Right },
            {6 , ViewportsLayoutType.TreePanes2Top },
            {7 , ViewportsLayoutType.TreePanes2Left },
            {8 , ViewportsLayoutType.FourPanes },
            {9 , ViewportsLayoutType.FourPanes3Top},
            {10, ViewportsLayoutType.FourPanes3Left },
            {11, ViewportsLayoutType.FourPanes3Bottom               }
        };

        public ViewPortButtonVM(string caption, IRoomManager roomManager) : base(caption, MainToolbarIcons.None)
        {
            _roomManager = roomManager;
            _roomManager.ViewPortChanged += OnViewPortChanged;
            // The starting index is the enum's numeric value. The lookup in OnViewPortChanged is
            // used only for later changes.
            _selectedIndex = (int)_roomManager.ViewPort;
            Command = new RelayCommand(OnSelectedTypeChanged);
        }

        public int SelectedIndex => _selectedIndex;

        private void OnSelectedTypeChanged(object obj)
        {
            // The parameter is parsed through ToString, so both the int 4 and the string "4"
            // select index 4. A null or non-numeric parameter is ignored, and so is the current
            // index.
            if (obj != null && int.TryParse(obj.ToString(), out var result) && _selectedIndex != result)
            {
                _selectedIndex = result;
                // The index is stored even when it is outside 0 through 11. In that case
                // UpdateViewPort finds no layout and leaves the room manager unchanged.
                UpdateViewPort();
                NotifyPropertyChanged(nameof(SelectedIndex));
            }
        }

        private void OnViewPortChanged()
        {
            // FirstOrDefault returns key 0 when no entry holds the current layout. If the room
            // manager raises this event after UpdateViewPort, the key already matches and no
            // second notification is raised.
            var key = _layoutTypes.FirstOrDefault(a => a.Value == _roomManager.ViewPort).Key;
            if (key != _selectedIndex)
            {
                _selectedIndex = key;
                NotifyPropertyChanged(nameof(SelectedIndex));
            }
        }

        private void UpdateViewPort()
        {
            if (_layoutTypes.TryGetValue(_selectedIndex, out var result))
            {
                _roomManager.ViewPort = result;
            }
        }
    }
}
