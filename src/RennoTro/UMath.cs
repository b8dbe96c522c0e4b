/*
 * Static, stateless helpers: turning vectors by a quaternion through its rotation-matrix columns,
 * turning about one axis, rounding doubles to a number of decimal digits in three modes, and a
 * short ray check from an object's collider bounds toward the Ground layer.
 */
using UnityEngine;
using System.Security.Cryptography;

namespace RennoTro

{
    public class UMath
    {
        /// <summary>
        /// Sums each matrix column scaled by one component, so for a unit quaternion the result
        /// equals qRot * vPot, the point turned about the origin.
        /// </summary>
        public static Vector3 RotPosFromZero(Vector3 vPot, Quaternion qRot)
        {
            Vector3 result = Vector3.zero;
            result += UMath.GetColumn0(qRot) * vPot.x;
            result += UMath.GetColumn1(qRot) * vPot.y;
            result += UMath.GetColumn2(qRot) * vPot.z;

            return result;
        }

        /// <summary>
        /// Each GetColumn gives one column of qRot's rotation matrix; the diagonal term
        /// 2*(x*x+w*w)-1 equals the usual form only when the quaternion has length 1.
        /// </summary>
        public static Vector3 GetColumn0(Quaternion qRot)
        {
            Vector3 v = new Vector3(
                                    2 * (qRot.x * qRot.x + qRot.w * qRot.w) - 1,
                                    2 * (qRot.y * qRot.x + qRot.z * qRot.w),
                                    2 * (qRot.z * qRot.x - qRot.y * qRot.w)
                                   );
            return v;
        }

        public static Vector3 GetColumn1(Quaternion qRot)
        {
            Vector3 v = new Vector3(
                                    2 * (qRot.x * qRot.y - qRot.z * qRot.w),
                                    2 * (qRot.y * qRot.y + qRot.w * qRot.w) - 1,
                                    2 * (qRot.z * qRot.y + qRot.x * qRot.w));
            return v;
        }

        public static Vector3 GetColumn2(Quaternion qRot)
        {
            Vector3 v = new Vector3(
                                    2 * (qRot.x * qRot.z + qRot.y * qRot.w),
                                    2 * (qRot.y * qRot.z - qRot.x * qRot.w),
                                    2 * (qRot.z * qRot.z + qRot.w * qRot.w) - 1
                                   );
            return v;
        }


        /// <summary>
        /// Angle is in radians and the result is normalized, so input length is lost; (0,1,0) at
        /// π/2 gives (0,0,-1).
        /// </summary>
        public static Vector3 RotateX(Vector3 v, float angle)
        {
            float sa = Mathf.Sin(angle);
            float ca = Mathf.Cos(angle);
            float _y = v.y;
            float _z = v.z;

            v.y = ca * _y + sa * _z;
            v.z = ca * _z - sa * _y;
            return v.normalized;
        }

        /// <summary>
        /// Same pattern in the XZ plane; (1,0,0) at π/2 gives (0,0,-1).
        /// </summary>
        public static Vector3 RotateY(Vector3 v, float angle)
        {
            float _sa = Mathf.Sin(angle);
            float _ca = Mathf.Cos(angle);
            float _x = v.x;
            float _z = v.z;

            v.x = _ca * _x + _sa * _z;
            v.z = _ca * _z - _sa * _x;
            return v.normalized;
        }

        /// <summary>
        /// In the XY plane; (1,0,0) at π/2 gives (0,-1,0).
        /// </summary>
        public static Vector3 RotateZ(Vector3 v, float angle)
        {
            float _sa = Mathf.Sin(angle);
            float _ca = Mathf.Cos(angle);
            float _x = v.x;
            float _y = v.y;

            v.x = _ca * _x + _sa * _y;
            v.y = _ca * _y - _sa * _x;
            return v.normalized;
        }

        /// <summary>
        /// Rounds half away from zero by choosing floor or ceiling by sign; -1.25 with 1 digit
        /// gives ceiling(-12.5 - 0.5) = -13, so -1.3.
        /// </summary>
        public static double ToHalfAdjust(double dValue, int iDigits)
        {
            double dCoef = System.Math.Pow(10, iDigits);

            return dValue > 0 ? System.Math.Floor((dValue * dCoef) + 0.5) / dCoef :
                                             System.Math.Ceiling((dValue * dCoef) - 0.5) / dCoef;
        }

        /// <summary>
        /// Rounds away from zero: 1.21 with 1 digit gives ceiling(12.1) = 13, so 1.3.
        /// </summary>
        public static double ToRoundUp(double dValue, int iDigits)
        {
            double dCoef = System.Math.Pow(10, iDigits);

            return dValue > 0 ? System.Math.Ceiling(dValue * dCoef) / dCoef :
                                             System.Math.Floor(dValue * dCoef) / dCoef;
        }

        /// <summary>
        /// Truncates toward zero: 1.29 with 1 digit gives 1.2, -1.29 gives -1.2.
        /// </summary>
        public static double ToRoundDown(double dValue, int iDigits)
        {
            double dCoef = System.Math.Pow(10, iDigits);

            return dValue > 0 ? System.Math.Floor(dValue * dCoef) / dCoef :
                                             System.Math.Ceiling(dValue * dCoef) / dCoef;
        }

        /// <summary>
        /// Casts rays along direction from the bounds' center and left and right edges, returning
        /// true on the first Ground hit that is neither a trigger nor obj itself, with result
        /// holding it. False comes back when obj has no enabled collider, the bounds have no
        /// height, or no ray qualifies.
        /// </summary>
        public static bool CollisitonBoundBox(Transform obj, Vector3 direction, out RaycastHit result)
        {
            result = new RaycastHit();
            if (null == obj.transform.GetComponent<Collider>() || obj.transform.GetComponent<Collider>().enabled == false)
            {
                return false;
            }
            Vector3 center = new Vector3(obj.GetComponent<Collider>().bounds.center.x, obj.GetComponent<Collider>().bounds.center.y, obj.transform.position.z);
            Vector3 left = new Vector3(obj.GetComponent<Collider>().bounds.center.x - obj.GetComponent<Collider>().bounds.size.x / 2, obj.GetComponent<Collider>().bounds.center.y, obj.transform.position.z);
            Vector3 right = new Vector3(obj.GetComponent<Collider>().bounds.center.x + obj.GetComponent<Collider>().bounds.size.x / 2, obj.GetComponent<Collider>().bounds.center.y, obj.transform.position.z);

            Vector3[] vecGo = new Vector3[] { center, left, right };

            // Rays start at mid-height, so a downward ray of height 2 has length 1.2 and reaches
            // 0.2 past the bottom.
            float rayLength = obj.GetComponent<Collider>().bounds.size.y * 0.6f;

            if (rayLength <= 0)
            {
                return false;
            }

            for (int i = 0; i < vecGo.Length; ++i)
            {
                if (Physics.Raycast(vecGo[i], direction, out result, rayLength, 1 << LayerMask.NameToLayer("Ground")))
                {
                    // A skipped hit stays in result, so a false return may still carry it.
                    if (result.collider && result.collider.isTrigger == true)
                    {
                        continue;
                    }
                    if (result.collider.gameObject.transform == obj)
                    {
                        continue;
                    }
                    return true;
                }
            }
            return false;
        }
    }
}
