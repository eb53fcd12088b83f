/*
 * Draws debug shapes with immediate-mode GL in normalized screen space. World points are converted
 * by GameUtil.WorldToScreenPos0To1 and joined as line segments. GLLine draws a polyline,
 * MarkPosition and DrawCircle feed it 72-point circles, and DrawFan draws a sector outline.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

internal class DebugUtil
{
    // Shared by the calls that pass no material.
    private static Material m_pGLMat;

    public static void GLLine(List<Vector3> worldPosList, Color col, Material mat = null)
    {
        if (!mat)
        {
            // With no material passed in, one Material is made once and kept.
            if (!m_pGLMat)
            {
                Shader shader = AssetMgr.instance.LoadRes("Shader/forGL", typeof(Shader)) as Shader;
                m_pGLMat = new Material(shader);
            }
            mat = m_pGLMat;
        }
        GL.PushMatrix();
        mat.SetPass(0);
        GL.LoadOrtho();
        // Mode 1 is GL.LINES, so vertices pair up into separate segments, and a shared point must
        // be sent twice to link two segments.
        GL.Begin(1);
        GL.Color(col);
        // Each point is sent with its successor, giving segments 0-1, 1-2 and so on. With 72
        // points this sends 143 vertices: 71 segments plus one unpaired final vertex.
        for (int i = 0; i < worldPosList.Count; i++)
        {
            GL.Vertex(GameUtil.WorldToScreenPos0To1(worldPosList[i]));
            if (i + 1 < worldPosList.Count)
            {
                GL.Vertex(GameUtil.WorldToScreenPos0To1(worldPosList[i + 1]));
            }
        }
        GL.End();
        GL.PopMatrix();
    }

    public static void MarkPosition(Vector3 pos)
    {
        // Draws three rings around the point, at radii 0.3, 0.6 and 0.9.
        for (int i = 1; i < 4; i++)
        {
            List<Vector3> list = new List<Vector3>();
            float radius = 0.3f * i;
            for (int j = 0; j < 360; j += 5)
            {
                // Mathf.Deg2Rad is π/180, degrees to radians; 5° steps give 72 points.
                float rad = j * Mathf.Deg2Rad;
                float cos = Mathf.Cos(rad);
                float sin = Mathf.Sin(rad);
                // The points lie in the XY plane at the same z as pos.
                Vector3 item = pos + new Vector3(cos, sin) * radius;
                list.Add(item);
            }
            DebugUtil.GLLine(list, Color.red, null);
        }
    }

    public static void DrawCircle(Vector3 center, float radius)
    {
        List<Vector3> list = new List<Vector3>();
        for (int i = 0; i < 360; i += 5)
        {
            float rad = i * Mathf.Deg2Rad;
            float cos = Mathf.Cos(rad);
            float sin = Mathf.Sin(rad);
            Vector3 item = center + new Vector3(cos, sin) * radius;
            list.Add(item);
        }
        DebugUtil.GLLine(list, Color.red, null);
    }

    public static void DrawFan(Vector3 _fanCenter, float _fanRadius, float _fanAngle, Vector3 _fanDir, Color col, Material mat = null)
    {
        if (!mat)
        {
            if (!m_pGLMat)
            {
                Shader shader = AssetMgr.instance.LoadRes("Shader/forGL", typeof(Shader)) as Shader;
                m_pGLMat = new Material(shader);
            }
            mat = m_pGLMat;
        }
        GL.PushMatrix();
        mat.SetPass(0);
        GL.LoadOrtho();
        GL.Begin(1);
        GL.Color(col);
        GL.Vertex(GameUtil.WorldToScreenPos0To1(_fanCenter));
        // The sector spans _fanAngle, centered on the angle GameUtil.FromToAngle returns for
        // _fanDir measured from Vector3.right.
        float startAngle = GameUtil.FromToAngle(Vector3.right, _fanDir) - _fanAngle / 2f;
        // Steps are at most 5°. e.g. a 90° fan gives 18 steps of 5°, and a 92° fan gives 19 steps
        // of about 4.84°.
        float stepCount = Mathf.Ceil(_fanAngle / 5f);
        float stepAngle = _fanAngle / stepCount;
        // The <= bound includes both edge points, giving stepCount + 1 arc points in all.
        for (int i = 0; i <= (int)stepCount; i++)
        {
            float angle = startAngle + stepAngle * i;
            angle *= Mathf.Deg2Rad;
            Vector3 point = _fanCenter;
            point.x += _fanRadius * Mathf.Cos(angle);
            point.y += _fanRadius * Mathf.Sin(angle);
            Vector3 v = GameUtil.WorldToScreenPos0To1(point);
            // Each arc point is sent twice so it ends one segment and starts the next. The first
            // segment runs from the center and the last one runs back to it.
            GL.Vertex(v);
            GL.Vertex(v);
        }
        GL.Vertex(GameUtil.WorldToScreenPos0To1(_fanCenter));
        GL.End();

        GL.PopMatrix();
    }

    public static void DrawFan(Vector3 _fanCenter, float _fanRadius, float _fanAngle, Vector3 _fanDir, Material mat = null)
    {
        // This overload uses green as the default color.
        DebugUtil.DrawFan(_fanCenter, _fanRadius, _fanAngle, _fanDir, Color.green, mat);
    }
}
