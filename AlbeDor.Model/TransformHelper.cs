using AlbeDor.CommonEntities;
using AlbeDor.Mathematics;
using System.Numerics;

namespace AlbeDor.Model
{
    public static class TransformHelper
    {
        /// <summary>
        /// Модель, загруженная и отображаемая во вьюпорте, существует в двух пространствах - глобальном (мировом) и локальном (объектном) простарнстве.
        /// Глобальные координаты это ее координаты в мире, у каждой вершины модели есть своя глобальная координата.
        /// Любую глобальную координату можно перевести в локальную (относительно объекта) и обратно в глобальные.
        /// Этот метод предназначен для перевода глобальных координат в локальные.
        /// </summary>
        public static Vector3 GetLocalPosition(Vector3 globalPosition, Transforms parentGlobalTransforms)
        {
            // No parent means world space, so the position is already local.
            if (parentGlobalTransforms == null)
                return globalPosition;
            var matrix = LCMath.Inverse(parentGlobalTransforms.GetMatrix());
            return Vector3.Transform(globalPosition, matrix);
        }

        public static Quaternion GetLocalOrientation(Quaternion globalOrientation, Quaternion parentOrientation)
        {
            return Quaternion.Inverse(parentOrientation) * globalOrientation;
        }

        public static Transforms GetLocalTransform(Transforms objectGlobalTransform, Transforms parentGlobalTransform)
        {
            // System.Numerics uses row vectors, so the left matrix applies first: the object's
            // global matrix, then the inverse of the parent's.
            return new Transforms(objectGlobalTransform.GetMatrix() * LCMath.Inverse(parentGlobalTransform.GetMatrix()));
        }

        public static Vector3 GetPositionInParentCoordinate(Vector3 position, Transforms parentTransforms)
        {
            return Vector3.Transform(position, parentTransforms.GetMatrix());
        }

        /// <summary>
        /// In a System.Numerics quaternion product the right operand rotates first: the local
        /// rotation, then the parent's.
        /// </summary>
        public static Quaternion GetOrientationInParentCoordinate(Quaternion orientation, Quaternion parentOrientation)
        {
            return parentOrientation * orientation;
        }
    }
}
