/*
 * Exposes one Route through a VclComponent, built from the initial points, loop-back flag and
 * selection flag and registered in the base class's _components list. Every method forwards
 * straight to the route. Points are added or moved by wrapping a position in CreatePointArgs or
 * MovePickedPointArgs and passing it to the route's SetParameters.
 */
using AlbeDor.Engine3D.VCL.Base;
using AlbeDor.Engine3D.VCL.Path;
using System.Collections.Generic;
using System.Numerics;

namespace AlbeDor.Engine3D.VCL {
    public class PathComponent : VclComponent {
        private Route _route;

        public PathComponent(IReadOnlyList<Vector3> points, bool isLoopBack, bool isSelect) {
            _route = new Route(points, isLoopBack, isSelect);
            _components.Add(_route);
        }

        /// <summary>
        /// Not cached here; each access returns the route's Positions at that moment.
        /// </summary>
        public IReadOnlyList<Vector3> Positions => _route.Positions;

        public void UpdateLoopBack(bool value) {
            _route.SetIsClosed(value);
        }

        public bool TrySelect(Vector2 location) {
            return _route.TrySelect(location);
        }

        public void AddPoint(Vector3 position) {
            var createPointArgs = new CreatePointArgs(position);
            _route.SetParameters(createPointArgs);
        }

        public void MovePoint(Vector3 position) {
            var createPointArgs = new MovePickedPointArgs(position);
            _route.SetParameters(createPointArgs);
        }

        public void MouseMove(Vector2 mouseLocation) {
            _route.MouseMove(mouseLocation);
        }

        public bool CanCapturePoint() {
            return _route.CanCapturePoint();
        }

        public bool HasTempPoint() {
            return _route.HasTempPoint();
        }

        public void ChangePoints(IReadOnlyList<Vector3> points) {
            _route.ChangePoints(points);
        }

        public void Rebuild() {
            _route.Rebuild();
        }
    }
}
