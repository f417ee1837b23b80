/*
 * Base for presenter objects whose data is a jagged float array, one row per item, which it turns
 * into Unity matrices and positions. As read here, each row holds position at 0 to 2, scale at 3
 * to 5, a Y angle at 6 and three axis vectors at 9 to 17. updateMeshes stores the rows and
 * subclasses may override it. destroyPO clears the data and the symbol before destroying the
 * object.
 */
using UnityEngine;
using System.Globalization;

public abstract class APresenterObject : GameObject
{
    protected PresenterSymbol presenterSymbol;
    protected float[][] floatArray;
    private Zentrale zentrale;

    /// <summary>
    /// With the en-US format, numbers written through it use a dot as the decimal separator
    /// whatever the machine's culture.
    /// </summary>
    protected NumberFormatInfo nfi = new System.Globalization.CultureInfo("en-US", false).NumberFormat;

    public PresenterSymbol getSymbol() 
    {
        return presenterSymbol;
    }

    public virtual void updateMeshes(float[][] data)
    {
        floatArray = data;
    }
    public virtual void saveAs(string s) { }

    private void start()
    {
        zentrale = Zentrale.getInstance();
    }
    public virtual void destroyPO()
    {
        // This goes through the virtual updateMeshes, so an override also gets the null data
        // before the object is destroyed.
        updateMeshes(null);
        if (presenterSymbol != null)
        {
            presenterSymbol.destroy();
            presenterSymbol = null;
        }

        DestroyImmediate(this, true);
    }

    public float[][] getFloatArray()
    {
        if (floatArray == null)
        {
            // When there is no data, one row of seven zeros is created and kept.
            floatArray = new float[1][];
            floatArray[0] = new float[7];
        }
        return floatArray;
    }

    protected Matrix4x4 getTransformMatrix(int index)
    {
        return getTransformMatrix(floatArray[index]);
    }

    protected Matrix4x4 getTransformMatrix(float[] sdata)
    {
        // Columns 0 and 2 take the negated vectors at 9 to 11 and 12 to 14, column 1 takes 15 to
        // 17, and column 3 holds the position.
        Matrix4x4 cmx = new Matrix4x4();
        cmx.SetColumn(0, new Vector3(-sdata[9], -sdata[10], -sdata[11]));
        cmx.SetColumn(1, new Vector3(sdata[15], sdata[16], sdata[17]));
        cmx.SetColumn(2, new Vector3(-sdata[12], -sdata[13], -sdata[14]));
        cmx.SetColumn(3, new Vector4(sdata[0], sdata[1], sdata[2], 1));

        Matrix4x4 amx =
            Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(90, 0, 0), -Vector3.one) * cmx;

        Matrix4x4 bmx = Matrix4x4.TRS(
             Vector3.zero,
             Quaternion.Euler(270, -sdata[6], 0),
             new Vector3(sdata[3], sdata[4], sdata[5]));

        // bmx is applied to a point first (scale and Y angle), and amx then maps the result into
        // the frame built from the row.
        return amx * bmx;
    }

    protected Vector3 getPositionFromMatrix(Matrix4x4 mx)
    {
        Vector3 rvec = new Vector3(mx.m03, mx.m13, mx.m23);
        return rvec;
    }

    protected Vector3 getScaleFromData(int ind)
    {
        Vector3 rvec=new Vector3(floatArray[ind][3],floatArray[ind][4],floatArray[ind][5]);
        return rvec;
    }
    protected Vector3 getPositionFromData(int ind)
    {
        return getPositionFromMatrix(getTransformMatrix(ind));
    }
    protected float getYAngle(int ind)
    {
        // The angle is negated to match the -sdata[6] used in the Euler rotation of
        // getTransformMatrix.
        return -floatArray[ind][6];
    }

}
