/*
 * Persists a subclass's settings to a binary file under Application.dataPath, with a version
 * number written before the settings object. Subclasses supply the object through getSettings and
 * take it back through setSettings. Save writes the version, then the settings. Load reads the
 * same two objects in the same order and applies them only when the stored version matches.
 * Failures are logged, not thrown.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using UnityEngine;

public abstract class ASettings
{
    string filename;
    protected int version;

    abstract protected object getSettings();
    abstract protected void setSettings(object o);

    public ASettings()
    {
    }

    public ASettings(string filename, int version)
    {
        setFilename(filename);
        this.version = version;
        // Load runs inside the base constructor, before the subclass constructor body, so
        // getSettings and setSettings see only state set by field initializers.
        Load();
    }

    private void setFilename(string filename)
    {
        // For example, "player" becomes dataPath + "/player.dat".
        this.filename = Application.dataPath + "/" + filename + ".dat";
    }

    protected object[] getObjectsToSerialize()
    {
        object[] rObj = new object[2] { version, getSettings() };
        return rObj;
    }

    protected void setObjects(object[] o)
    {
        int i = (int)o[0];
        // On a version mismatch the file is ignored and the current settings stay.
        if (i != version)
            return;
        setSettings(o[1]);
    }

    /// <summary>
    /// The new name also stays in effect for later Save and reload calls.
    /// </summary>
    public void saveAs(string filename)
    {
        setFilename(filename);
        Save();
    }

    public void Save()
    {
        Stream stream = null;
        try
        {
            IFormatter formatter = new BinaryFormatter();
            // FileMode.Create replaces any existing file.
            stream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.None);
            object[] sObs = getObjectsToSerialize();

            for (int n = 0; n < sObs.Length; n++)
                formatter.Serialize(stream, sObs[n]);
        }
        catch (Exception e)
        {
            Debug.Log("settingsSaveERROR: " + e.Message);
        }
        finally
        {
            if (null != stream)
                stream.Close();
        }
    }

    public void reload()
    {
        Load();
    }

    private void Load()
    {
        Stream stream = null;
        try
        {
            IFormatter formatter = new BinaryFormatter();
            formatter.Binder = new SettingsBinder(GetType().Assembly);
            stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.None);
            // This array supplies only the count of objects to read, and every slot is
            // overwritten.
            object[] sObs = getObjectsToSerialize();

            for (int n = 0; n < sObs.Length; n++)
                sObs[n] = formatter.Deserialize(stream);

            // setObjects is reached only if both reads succeed, so a short or broken file leaves
            // the settings unchanged.
            setObjects(sObs);
        }
        catch (Exception e)
        {
            Debug.Log("settingsLoadERROR: " + e.Message);
        }
        finally
        {
            if (null != stream)
                stream.Close();
        }
    }

    /// <summary>
    /// Deserialization is limited to types from the core library (the assembly of object) and from
    /// the assembly of the concrete settings class.
    /// </summary>
    private sealed class SettingsBinder : SerializationBinder
    {
        private readonly Assembly ownAssembly;

        public SettingsBinder(Assembly ownAssembly)
        {
            this.ownAssembly = ownAssembly;
        }

        public override Type BindToType(string assemblyName, string typeName)
        {
            string name = new AssemblyName(assemblyName).Name;
            // Any other assembly throws, which Load catches and logs.
            if (name != typeof(object).Assembly.GetName().Name && name != ownAssembly.GetName().Name)
                throw new SerializationException("Type not allowed in settings: " + typeName);
            return Type.GetType(typeName + ", " + assemblyName);
        }
    }
}
