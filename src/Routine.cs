/*
 * Holds a path of points and the index of the point currently aimed at. NextPosition advances the
 * index, wrapping for loop routines and stopping at the last point otherwise. It tries up to three
 * steps to pass points equal to Vector2.Zero. GetTargetVector returns the current point, or zero
 * when the index is out of range.
 */
using System;
using Microsoft.Xna.Framework;

namespace Quarriers
{
    // 移動ルーチンクラス
    public class Routine
    {
        // 移動座標
        public Vector2[] position;
        /// <summary>
        /// The count of points in use. Bounds checks rely on it rather than on the array length.
        /// </summary>
        public int positionnum;
        // 現在目指している座標
        public int targetPosition;

        public int positionNum { get { return positionnum; } set { positionnum = value; }}
        // ルーチンの種類
        public RoutineType Type;

        public Routine(Vector2[] position, int positionNum, RoutineType type)
        {
            this.position = position;
            this.positionNum = positionNum;
            targetPosition = 0;
            this.Type = type;
        }

        // 次の移動目標座標セット
        public bool NextPosition()
        {
            // Non-loop routines report false once they are at the last point; loop routines always
            // report true.
            bool advanced = true;

            // A loop with four points, where points 1 and 2 are zero, moves from 0 to 3. After
            // three zero points in a row it stops on the third one anyway.
            for (int i = 0; i < 3; i++)
            {
                //Routine_Loop にかかれた動作でいる場合
                if (Type == RoutineType.RoutineTypeLoop)
                {
                    targetPosition++;
                    if (targetPosition >= positionNum)
                        targetPosition = 0;
                }
                //最終地点で止まる
                else if (targetPosition + 1 < positionNum)
                    targetPosition++;
                else
                    advanced = false;

                if (GetTargetVector() != Vector2.Zero)
                    break;
            }
            return advanced;

        }

        // 目標座標初期化
        public void StartPosition()
        {
            targetPosition = 0;
        }

        // 目標座標算出
        public Vector2 GetTargetVector()
        {
            if (targetPosition >= 0 && targetPosition < positionNum)
                return position[targetPosition];

            return Vector2.Zero;
        }
    }
}
