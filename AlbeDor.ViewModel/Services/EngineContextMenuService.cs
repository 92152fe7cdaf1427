/*
 * Detects a quick right click, meaning release within 200 ms and less than 5 pixels from the
 * press; on such a click it runs UpdateMenu and then raises OpenMenuRequested. MouseDown records
 * the press time and position, and MouseUp compares the release against them.
 */
using AlbeDor.Mathematics;
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Windows.Forms;
using AlbeDor.ViewModel.MenuVM;

namespace AlbeDor.ViewModel.Services
{
    public class EngineContextMenuService : IEngineContextMenuService
    {
        /// <summary>
        /// Время ожидания паузы мышки
        /// </summary>
        private const float TimeDelay = 200f;
        /// <summary>
        /// Дистанция дельты
        /// </summary>
        private const float DistanceDelay = 5f;
        private List<BaseButtonVM> _menuVM;
        private DateTime _timeClick;
        private Vector2 _position;
        public event EventHandler OpenMenuRequested;
        private Action _updateMenu;

        public EngineContextMenuService()
        {
            // MinValue makes a MouseUp with no earlier right MouseDown fail the time check.
            _timeClick = DateTime.MinValue;
            _position = Vector2.Zero;
            // A no-op default, so the UpdateMenu() call in MouseUp always has a delegate to
            // invoke.
            _updateMenu = () =>
            {
            };
        }

        public Action UpdateMenu
        {
            get => _updateMenu;
            set
            {
                // Null is ignored, which keeps that default-or-assigned delegate in place.
                if (value == null) return;
                if (!_updateMenu.Equals(value))
                    _updateMenu = value;
            }
        }

        public void UpdateVM(List<BaseButtonVM> menuVM)
        {
            _menuVM = menuVM;
        }

        public void MouseDown(MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right) return;
            _timeClick = DateTime.Now;
            _position = new Vector2(e.X, e.Y);
        }

        public void MouseUp(MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right) return;
            var isValid = true;
            var diff = DateTime.Now.Subtract(_timeClick);
            isValid &= diff.TotalMilliseconds < TimeDelay;
            var position = new Vector2(e.X, e.Y);
            var distance = Vector2.Distance(_position, position);
            isValid &= distance < DistanceDelay;
            // A release 150 ms after a press at (100,100) that lands at (103,104) is exactly 5 px
            // away, which is not below 5, so no menu opens.
            if (isValid)
            {
                UpdateMenu();
                OpenMenuRequested?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
