/*
 * Defines a preset as a container of typed child properties, including a cloned renderer property
 * whose values are copied in and out. LoadPreset builds a preset from a file through the
 * application's file factory. Save and SaveToPath write it through a project file, and Delete
 * removes its file from disk. The private path field links these methods: Save and Delete throw
 * without it, LoadPreset and a successful SaveToPath set it, and a failed SaveToPath or a
 * successful Delete clears it. Accessors read and write the child properties, while the
 * display-name override lives only in a plain field.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using App.Ui;
using OloLocalize;

#nullable disable warnings

#pragma warning disable 1591, 1573, 1734

namespace App.Presets;

internal class ProjectPreset : AbstractProperty
{
    public ProjectPreset(string name)
        : base("ProjectPreset", null)
    {
        // An empty name is rejected as well as null, so every preset starts with a non-empty
        // stored name.
        if (string.IsNullOrEmpty(name))
        {
            throw new NullArgumentError(Translations.InternalError, "Argument pName is null or empty", 0x25, "XXXOLOhQUkpPSqHNnaCLFbvWTZpsHaWMejbFJEFjRVLFEERpyMpitXZeFrDWixQxPffRraoPNvBjOLOXXX", "Wed Jul 24 15:14:39 2019", "XXXOLOAwIqTXSisNEGPdNumecMhSzSfiALSXCcmpJtAgsOoTPDWSPQuEVtlgigcRPETNzHlMYhSymyUOLOXXX");
        }
        // Each child property is kept in a field for typed access and also appended to the base
        // container.
        StringProperty typeProperty = new StringProperty("Type", "Type", "HDRPreset", null);
        this.typeProperty = typeProperty;
        this.Append(typeProperty);
        StringProperty nameProperty = new StringProperty("Name", "Name", name, null);
        this.nameProperty = nameProperty;
        this.Append(nameProperty);

        IntProperty categoryProperty = new IntProperty("Category", "Category", 0, null);
        this.categoryProperty = categoryProperty;
        this.Append(categoryProperty);
        BoolProperty canDeleteProperty = new BoolProperty("CanDelete", "CanDelete", true, null);
        this.canDeleteProperty = canDeleteProperty;
        this.Append(canDeleteProperty);
        BoolProperty isUserPresetProperty = new BoolProperty("IsUserPreset", "IsUserPreset", true, null);
        this.isUserPresetProperty = isUserPresetProperty;
        this.Append(isUserPresetProperty);
        BoolProperty isFavoriteProperty = new BoolProperty("IsFavorite", "IsFavorite", false, null);
        this.isFavoriteProperty = isFavoriteProperty;
        this.Append(isFavoriteProperty);
        DateTimeProperty createdDateProperty = new DateTimeProperty("CreatedUTCDate", DateTime.UtcNow, null);
        this.createdDateProperty = createdDateProperty;
        this.Append(createdDateProperty);
        // A temporary renderer built with default arguments is only a template. Its clone is kept
        // and appended, and the original is disposed when the using block ends.
        using (HdrRenderer renderer = new HdrRenderer(null, 0, null))
        {
            AbstractProperty rendererProperty = renderer.Clone();
            this.rendererProperty = rendererProperty;
            this.Append(rendererProperty);
        }
        this.path = null;
        this.displayName = null;
    }

    public static string PresetTypeId()
    {
        return "ProjectPreset";
    }

    /// <summary>
    /// Despite the name, nothing is appended. The argument must carry the ID "HDRRenderer", and its
    /// values are copied into the existing renderer property.
    /// </summary>
    public void AddProperty(AbstractProperty property)
    {
        if (property == null)
        {
            throw new NullArgumentError(Translations.InternalError, "Argument pProperty is null", 0x11, "XXXOLOYtGqrbnGzRcEIsLwNzeHOLOXXX", "Wed Jul 24 15:14:39 2019", "XXXOLOhkmdourUXLogRbLQpTcoyAFlyWjnBfxEautppWLdafOnnzILPcBNljqHbgRDKkIThCVxbytLTeCpVUOLOXXX");
        }
        if (property.GetId() != "HDRRenderer")
        {
            throw new ArgumentError(Translations.InternalError, "Argument pProperty has an invalid ID", 0x16, "XXXOLOYtGqrbnGzRcEIsLwNzeHOLOXXX", "Wed Jul 24 15:14:39 2019", "XXXOLOhkmdourUXLogRbLQpTcoyAFlyWjnBfxEautppWLdafOnnzILPcBNljqHbgRDKkIThCVxbytLTeCpVUOLOXXX");
        }
        this.rendererProperty.UpdateFrom(property);
    }

    /// <summary>
    /// This is the reverse of AddProperty: the preset's renderer values are copied onto the
    /// caller's property, which must also carry the ID "HDRRenderer".
    /// </summary>
    public void ApplyRendererTo(AbstractProperty property)
    {
        if (property == null)
        {
            throw new NullArgumentError(Translations.InternalError, "Argument pProperty is null", 0x23, "XXXOLOYtGqrbnGzRcEIsLwNzeHOLOXXX", "Wed Jul 24 15:14:39 2019", "XXXOLOPoWOsZMMkJKyRIKEpPfrSZnITCBlrMcdtbgQDtxtWKqqckKYhqVqkBEMiKIFpTlEzyAiMmmOarzcGOLOXXX");
        }
        if (property.GetId() != "HDRRenderer")
        {
            throw new ArgumentError(Translations.InternalError, "Argument pProperty has an invalid ID", 0x28, "XXXOLOYtGqrbnGzRcEIsLwNzeHOLOXXX", "Wed Jul 24 15:14:39 2019", "XXXOLOPoWOsZMMkJKyRIKEpPfrSZnITCBlrMcdtbgQDtxtWKqqckKYhqVqkBEMiKIFpTlEzyAiMmmOarzcGOLOXXX");
        }
        property.UpdateFrom(this.rendererProperty);
    }

    /// <summary>
    /// Returns null instead of throwing when the resource is missing, is not a SerializedFile, fails
    /// to open, or belongs to another preset type.
    /// </summary>
    public static ProjectPreset LoadPreset(string path)
    {
        // Every failure step below returns null rather than throwing: no file object, wrong file
        // kind, an open error, a different subfamily, or a load error.
        ImageFile imageFile = MainApplication.GetInstance().CreateImageFile(path);
        if (imageFile == null)
        {
            return null;
        }
        SerializedFile exportFile = imageFile as SerializedFile;
        if (exportFile == null)
        {
            return null;
        }
        FileErrorInfo errorInfo = null;
        exportFile.OpenFile(true, ErrorHandlingMode.Value1, ref errorInfo);
        // Only category Value0 counts as success. Any other category makes the method return null.
        if (errorInfo.Category != FileErrorCategory.Value0)
        {
            return null;
        }
        if (exportFile.GetSubFamily() != ProjectPreset.PresetTypeId())
        {
            return null;
        }
        // A fresh preset with a localized default name is filled by Load using format version 1,
        // the same version that Save writes.
        ProjectPreset preset = new ProjectPreset(Translations._("Name"));
        errorInfo = null;
        int loadedVersion = 0;
        exportFile.Load(preset, ProjectPreset.PresetTypeId(), 1, ref loadedVersion, ErrorHandlingMode.Value1, ref errorInfo);
        if (errorInfo.Category != FileErrorCategory.Value0)
        {
            return null;
        }
        // The path is recorded only after a successful load, so Save and Delete can then act on
        // the same file.
        preset.path = path;
        return preset;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool SaveToPath(string path)
    {
        // The path is assigned first because Save reads it. On failure it becomes null, not the
        // previous path. For example, a preset loaded from A that fails SaveToPath(B) ends with no
        // path.
        this.path = path;
        bool result;
        if (this.Save())
        {
            result = true;
        }
        else
        {
            this.path = null;
            result = false;
        }
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Save()
    {
        // Saving without a path is a programming error and throws, unlike write failures, which
        // return false.
        if (this.path == null)
        {
            throw new InvalidOperationError(Translations.InternalError, "f_Path cannot be null.", 0x79, "XXXOLOYtGqrbnGzRcEIsLwNzeHOLOXXX", "Wed Jul 24 15:14:39 2019", "XXXOLOTcFDuwVJVVblVgDoSbkwzLmQcQsoCSoAElEmJZtizbSxvbMITdOLOXXX");
        }
        // The factory result is cast with "as", and the finally block disposes the file whether
        // Save succeeds or throws.
        ProjectFile file = new ProjectFileType(MainApplication.GetInstance()).CreateFile(this.path) as ProjectFile;
        try
        {
            file.Save(this, ProjectPreset.PresetTypeId(), 1, null, ErrorHandlingMode.Value0);
        }
        catch (Exception)
        {
            return false;
        }
        finally
        {
            file?.Dispose();
        }
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Delete()
    {
        // The checks run in this order: path, CanDelete, then IsUserPreset. Each throws, and only
        // a file-system failure returns false. Both flags default to true in the constructor.
        if (this.path == null)
        {
            throw new InvalidOperationError(Translations.InternalError, "f_Path cannot be null.", 0x92, "XXXOLOYtGqrbnGzRcEIsLwNzeHOLOXXX", "Wed Jul 24 15:14:39 2019", "XXXOLOWjRTumAVbqFeAbiEGIRbOCzGziKItLNBozvcuhwjboezMgwBamKHOLOXXX");
        }
        if (!this.GetCanDelete())
        {
            throw new InvalidOperationError(Translations.InternalError, "Cannot delete. Preset fCanDelete is false.", 0x98, "XXXOLOYtGqrbnGzRcEIsLwNzeHOLOXXX", "Wed Jul 24 15:14:39 2019", "XXXOLOWjRTumAVbqFeAbiEGIRbOCzGziKItLNBozvcuhwjboezMgwBamKHOLOXXX");
        }
        if (!this.GetIsUserPreset())
        {
            throw new InvalidOperationError(Translations.InternalError, "Cannot delete. Preset fIsUserPreset is false.", 0x9D, "XXXOLOYtGqrbnGzRcEIsLwNzeHOLOXXX", "Wed Jul 24 15:14:39 2019", "XXXOLOWjRTumAVbqFeAbiEGIRbOCzGziKItLNBozvcuhwjboezMgwBamKHOLOXXX");
        }
        try
        {
            System.IO.File.Delete(this.path);
        }
        catch (Exception)
        {
            return false;
        }
        // Clearing the path makes a second Delete throw instead of trying the removal again.
        this.path = null;
        return true;
    }

    public override string ToString()
    {
        // The display name is returned, so a non-empty override replaces the stored name in any
        // text conversion.
        return this.GetDisplayName();
    }

    [SpecialName]
    public void SetName(string name)
    {
        // Changing the stored name does not change what GetDisplayName returns while a non-empty
        // override is set.
        this.nameProperty.SetStringValue(name);
    }

    [SpecialName]
    public string GetDisplayName()
    {
        string result;
        // An empty override counts as no override, so the stored name is used.
        if (!string.IsNullOrEmpty(this.displayName))
        {
            result = this.displayName;
        }
        else
        {
            result = this.nameProperty.GetStringValue();
        }
        return result;
    }

    [SpecialName]
    public void SetDisplayName(string displayName)
    {
        this.displayName = displayName;
    }

    [SpecialName]
    public string GetDisplayNameOverride()
    {
        // The raw override is returned, which may be null or empty, unlike GetDisplayName.
        return this.displayName;
    }

    [SpecialName]
    public ProjectPresetCategory GetCategory()
    {
        ProjectPresetCategory result;
        // Casting to uint turns negative values into large ones, so this single comparison rejects
        // both negatives and values above 12. For example, -1 becomes 4294967295, which is greater
        // than 12, so the result is Value0.
        if ((uint)this.categoryProperty.GetIntValue() <= 12u)
        {
            result = (ProjectPresetCategory)this.categoryProperty.GetIntValue();
        }
        else
        {
            result = ProjectPresetCategory.Value0;
        }
        return result;
    }

    [SpecialName]
    public void SetCategory(ProjectPresetCategory category)
    {
        // Out-of-range values throw here, while the getter falls back to Value0 for stored values
        // outside the range.
        if (category < 0 || category > ProjectPresetCategory.Value12)
        {
            throw new InvalidOperationError(Translations.InternalError, "fCategory.set() unknown eProjectPresetCategory value", 0xB0, "XXXOLOhQUkpPSqHNnaCLFbvWTZpsHaWMejbFJEFjRVLFEERpyMpitXZeFrDWixQxPffRraoPNvBjOLOXXX", "Wed Jul 24 15:14:39 2019", "XXXOLOPZuboMTuIxVAhzAyOpvgLsQMZOqXbeOiPeraTBwlmHQUTGVYeSFLEbNCwcTUSjyFZhEEhQrdespObEuzJiZJstlUfmmvOLOXXX");
        }
        this.categoryProperty.SetIntValue((int)category);
    }

    [SpecialName]
    public void SetCanDelete([MarshalAs(UnmanagedType.U1)] bool value)
    {
        this.canDeleteProperty.SetBoolValue(value);
    }

    [SpecialName]
    [return: MarshalAs(UnmanagedType.U1)]
    public bool GetCanDelete()
    {
        return this.canDeleteProperty.GetBoolValue();
    }

    [SpecialName]
    [return: MarshalAs(UnmanagedType.U1)]
    public bool GetIsUserPreset()
    {
        return this.isUserPresetProperty.GetBoolValue();
    }

    [SpecialName]
    public void SetIsFavorite([MarshalAs(UnmanagedType.U1)] bool value)
    {
        this.isFavoriteProperty.SetBoolValue(value);
    }

    [SpecialName]
    [return: MarshalAs(UnmanagedType.U1)]
    public bool GetIsFavorite()
    {
        return this.isFavoriteProperty.GetBoolValue();
    }

    private StringProperty typeProperty;

    private StringProperty nameProperty;

    private IntProperty categoryProperty;

    private BoolProperty canDeleteProperty;

    private BoolProperty isUserPresetProperty;

    private BoolProperty isFavoriteProperty;

    private DateTimeProperty createdDateProperty;

    /// <summary>
    /// The override is a plain field and is not appended to the base container like the child
    /// properties.
    /// </summary>
    private string displayName;

    /// <summary>
    /// This holds the clone appended in the constructor. AddProperty and ApplyRendererTo copy
    /// values through it but never replace it.
    /// </summary>
    private AbstractProperty rendererProperty;

    /// <summary>
    /// This is the file backing the preset, or null when the preset has not been loaded, saved or
    /// kept after a delete.
    /// </summary>
    private string path;
}
