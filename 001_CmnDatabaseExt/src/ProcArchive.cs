/*
 * Creates or drops a family of SQL Server functions that turn typed values into a length-prefixed
 * binary stream and read them back, running all SQL through the ProcBase kept in m_Base.
 * DeclareAll passes one action per function to ProcBase.DeclareItems together with a single
 * create-or-drop flag. Each Declare method builds SQL text with {Name} placeholders that
 * ExecuteCmd fills from its substitution pairs. Every record is a 4-byte little-endian length
 * followed by the payload, with 0xFFFFFFFF marking NULL; only the VARBINARY pair does this
 * framing, and the typed functions call it or the NVARCHAR pair, whose names the Make*Name helpers
 * build.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

using CmnGeneral;

namespace CmnDatabaseExt
{
  public class ProcArchive
  {
    #region Construction

    /// <summary>
    /// The class keeps no state other than this ProcBase, which builds function names and runs
    /// every create and drop command.
    /// </summary>
    public ProcArchive( ProcBase procBase )
      : base()
    {
      m_Base = procBase;
    }

    #endregion

    #region Fields

    /// <summary>
    /// Shared by every Declare method, so all generated functions go through the same ProcBase.
    /// </summary>
    protected ProcBase m_Base;

    #endregion

    #region Methods

    /// <summary>
    /// When bCreate is true the functions are created; when it is false the same list is used to
    /// drop them.
    /// </summary>
    public void DeclareAll( bool bCreate )
    {
      // The VARBINARY pair comes first because the typed functions call it, and SCHEMABINDING
      // requires a referenced function to exist when the caller is created. The bool after each
      // SQL type says whether its bytes are reversed, and each ToBytes entry and its FromBytes
      // entry must use the same flag to round-trip.
      Action<bool>[] fncActions = {
        _bCreate => DeclareBinaryToBytes( _bCreate )
 ,      _bCreate => DeclareBinaryFromBytes( _bCreate )
 ,      _bCreate => DeclareGetNumArchiveBytes( _bCreate )
 ,      _bCreate => DeclareValueToBytes( _bCreate, SqlDbType.NVarChar, false )
 ,      _bCreate => DeclareValueToBytes( _bCreate, SqlDbType.Xml, false )
 ,      _bCreate => DeclareDateTimeToBytes( _bCreate )
 ,      _bCreate => DeclareDoubleToBytes( _bCreate )
 ,      _bCreate => DeclareSingleToBytes( _bCreate )
 ,      _bCreate => DeclareGuidToBytes( _bCreate )
 ,      _bCreate => DeclareValueToBytes( _bCreate, SqlDbType.Int, true )
 ,      _bCreate => DeclareValueToBytes( _bCreate, SqlDbType.BigInt, true )
 ,      _bCreate => DeclareValueToBytes( _bCreate, SqlDbType.SmallInt, true )
 ,      _bCreate => DeclareValueToBytes( _bCreate, SqlDbType.TinyInt, false )
 ,      _bCreate => DeclareValueFromBytes( _bCreate, SqlDbType.NVarChar, false )
 ,      _bCreate => DeclareValueFromBytes( _bCreate, SqlDbType.Xml, false )
 ,      _bCreate => DeclareDateTimeFromBytes( _bCreate )
 ,      _bCreate => DeclareDoubleFromBytes( _bCreate )
 ,      _bCreate => DeclareSingleFromBytes( _bCreate )
 ,      _bCreate => DeclareGuidFromBytes( _bCreate )
 ,      _bCreate => DeclareValueFromBytes( _bCreate, SqlDbType.Int, true )
 ,      _bCreate => DeclareValueFromBytes( _bCreate, SqlDbType.BigInt, true )
 ,      _bCreate => DeclareValueFromBytes( _bCreate, SqlDbType.SmallInt, true )
 ,      _bCreate => DeclareValueFromBytes( _bCreate, SqlDbType.TinyInt, false )
 ,      _bCreate => DeclareGuidToBulkBinary( _bCreate )
 ,      _bCreate => DeclareValueToBulkBinary( _bCreate, SqlDbType.NVarChar, false )
 ,      _bCreate => DeclareValueToBulkBinary( _bCreate, SqlDbType.Xml, false )
 ,      _bCreate => DeclareValueToBulkBinary( _bCreate, SqlDbType.DateTime2, false )
 ,      _bCreate => DeclareValueToBulkBinary( _bCreate, SqlDbType.Float, true )
 ,      _bCreate => DeclareValueToBulkBinary( _bCreate, SqlDbType.Real, true )
 ,      _bCreate => DeclareValueToBulkBinary( _bCreate, SqlDbType.Int, true )
 ,      _bCreate => DeclareValueToBulkBinary( _bCreate, SqlDbType.BigInt, true )
 ,      _bCreate => DeclareValueToBulkBinary( _bCreate, SqlDbType.SmallInt, true )
 ,      _bCreate => DeclareValueToBulkBinary( _bCreate, SqlDbType.TinyInt, false )
      };

      // DeclareItems decides how the actions are run for the given flag.
      m_Base.DeclareItems( bCreate, fncActions );
    }

    /// <summary>
    /// Declare BinaryToBytes.
    /// </summary>
    protected void DeclareBinaryToBytes( bool bCreate )
    {
      // The VARBINARY names come from the same helper as the typed ones, so the
      // {ToBytes_VARBINARY} placeholder used by other functions refers to this function.
      var aSubstPairs = new { DeclareName = DeclareValueToBytesName( bCreate, SqlDbType.VarBinary ) };

      if( bCreate )
      {
        // DATALENGTH cast to INT and then to VARBINARY gives four big-endian bytes, and REVERSE
        // makes them little-endian. For example, value 0xABCD has length 2, which becomes
        // 0x00000002 and then 0x02000000, so the result is 0x02000000ABCD. NULL is written as the
        // bare prefix 0xFFFFFFFF, which FromBytes reads back as a negative length.
        var sharCmd = @"
CREATE FUNCTION [dbo].[{DeclareName}](@value VARBINARY(MAX))
RETURNS VARBINARY(MAX)
WITH SCHEMABINDING AS
BEGIN
  DECLARE @data VARBINARY(MAX);

  IF( @value IS NULL )
    SET @data = 0xFFFFFFFF;
  ELSE
    BEGIN
      SET @data = CAST(REVERSE(CAST(CAST(DATALENGTH(@value) AS INT) AS VARBINARY(MAX))) AS VARBINARY(MAX))
                + CAST(@value AS VARBINARY(MAX));
    END;

  RETURN @data;
END;
";

        m_Base.ExecuteCmd( sharCmd
          , aSubstPairs );
      }
      else
      {
        // The drop command uses the same {DeclareName} placeholder, so create and drop resolve to
        // the same function name.
        m_Base.ExecuteCmd( ProcBase.MakeDropFunctionCmd( "{DeclareName}" )
          , aSubstPairs );
      }
    }

    /// <summary>
    /// Declare BinaryFromBytes.
    /// </summary>
    protected void DeclareBinaryFromBytes( bool bCreate )
    {
      var aSubstPairs = new { DeclareName = DeclareValueFromBytesName( bCreate, SqlDbType.VarBinary ) };

      if( bCreate )
      {
        // @offset is zero-based while SUBSTRING is one-based, hence the 1 + @offset. For example,
        // offset 0 over 0x02000000ABCD reads length 2, returns Value 0xABCD and NumBytes 6, so the
        // caller's next record starts at offset 6. A negative length yields a NULL Value with
        // NumBytes 4.
        var sharCmd = @"
CREATE FUNCTION [dbo].[{DeclareName}]
(
  @offset INT,
  @data VARBINARY(MAX)
)
RETURNS @results TABLE
(
  Value VARBINARY(MAX),
  NumBytes INT
)
WITH SCHEMABINDING AS
BEGIN
  DECLARE @value VARBINARY(MAX);
  DECLARE @startOffset INT;

  SET @startOffset = @offset;

  DECLARE @len INT;

  SET @len = CAST(CAST(REVERSE(SUBSTRING(@data, 1 + @offset, 4)) AS VARBINARY(MAX)) AS INT);
  SET @offset = @offset + 4;

  IF( @len < 0 )
  BEGIN
    SET @value = NULL;
  END
  ELSE
  BEGIN
    SET @value = SUBSTRING(@data, 1 + @offset, @len);
    SET @offset = @offset + @len;
  END;

  INSERT INTO @results(Value, NumBytes)
  VALUES (@value, (@offset - @startOffset));

  RETURN;
END;
";

        m_Base.ExecuteCmd( sharCmd
          , aSubstPairs );
      }
      else
      {
        m_Base.ExecuteCmd( ProcBase.MakeDropFunctionCmd( "{DeclareName}" )
          , aSubstPairs );
      }
    }

    /// <summary>
    /// Declare GetNumArchiveBytes.
    /// </summary>
    protected void DeclareGetNumArchiveBytes( bool bCreate )
    {
      // The function name is taken from this method through ProcBase rather than from a SQL type,
      // unlike the other functions here.
      var aSubstPairs = new { DeclareName = m_Base.DeclareFuncName( bCreate, MethodBase.GetCurrentMethod() ) };

      if( bCreate )
      {
        // Gives the size of the record at @offset without copying its payload: 4 for a NULL
        // record, otherwise 4 plus the stored length, so 6 for the 0x02000000ABCD example.
        var sharCmd = @"
CREATE FUNCTION [dbo].[{DeclareName}]
(
  @offset INT,
  @data VARBINARY(MAX)
)
RETURNS INT
WITH SCHEMABINDING AS
BEGIN
  DECLARE @numBytes INT;

  DECLARE @len INT;
  SET @len = CAST(CAST(REVERSE(SUBSTRING(@data, 1 + @offset, 4)) AS VARBINARY(MAX)) AS INT);

  IF( @len < 0 ) SET @numBytes = 4;
  ELSE SET @numbytes = 4 + @len;

  RETURN @numBytes;
END;
";

        m_Base.ExecuteCmd( sharCmd
          , aSubstPairs );
      }
      else
      {
        m_Base.ExecuteCmd( ProcBase.MakeDropFunctionCmd( "{DeclareName}" )
          , aSubstPairs );
      }
    }

    /// <summary>
    /// Declare ValueToBytes.
    /// </summary>
    protected void DeclareValueToBytes( bool bCreate, SqlDbType eSqlType, bool bReverse )
    {
      // bReverse needs to be set here not in the method!; see "FromBytes + ToBytes".
      var aSubstPairs = new
      {
        DeclareName = DeclareValueToBytesName( bCreate, eSqlType )
        ,
        VarType = ProcBase.GetSqlTypeName( eSqlType )
        ,
        Reverse = bReverse ? "REVERSE" : ""
      };

      // The create SQL uses both {ToBytes_VARBINARY} and the entries in aSubstPairs, so it relies
      // on ExecuteCmd resolving function-name placeholders as well.
      if( bCreate )
      {
        // SQL Server casts integers to big-endian bytes, so REVERSE stores them little-endian. For
        // example, INT 1 becomes 0x00000001, then 0x01000000, and the full record is
        // 0x0400000001000000. TINYINT is a single byte and text types are kept in order, so
        // DeclareAll passes false for them. The outer CAST turns REVERSE's result back into
        // VARBINARY(MAX).
        var sharCmd = @"
CREATE FUNCTION [dbo].[{DeclareName}](@value {VarType})
RETURNS VARBINARY(MAX)
WITH SCHEMABINDING AS
BEGIN
  DECLARE @data VARBINARY(MAX);

  SET @data = [dbo].[{ToBytes_VARBINARY}](CAST({Reverse}(CAST(@value AS VARBINARY(MAX))) AS VARBINARY(MAX)));

  RETURN @data;
END;
";

        m_Base.ExecuteCmd( sharCmd, aSubstPairs );
      }
      else
      {
        m_Base.ExecuteCmd( ProcBase.MakeDropFunctionCmd( "{DeclareName}" ), aSubstPairs );
      }
    }

    /// <summary>
    /// Declare ValueFromBytes.
    /// </summary>
    protected void DeclareValueFromBytes( bool bCreate, SqlDbType eSqlType, bool bReverse )
    {
      // The Reverse flag must match the one used for the same type in DeclareValueToBytes;
      // applying REVERSE again restores the original byte order.
      var aSubstPairs = new
      {
        DeclareName = DeclareValueFromBytesName( bCreate, eSqlType )
        ,
        VarType = ProcBase.GetSqlTypeName( eSqlType )
        ,
        Reverse = bReverse ? "REVERSE" : ""
      };

      if( bCreate )
      {
        // The payload and NumBytes come from the VARBINARY reader, so the offset and NULL rules
        // are the same; only the Value column is converted back to {VarType}.
        var sharCmd = @"
CREATE FUNCTION [dbo].[{DeclareName}]
(
  @offset INT, @data VARBINARY(MAX)
)
RETURNS @results TABLE
(
  Value {VarType},
  NumBytes INT
)
WITH SCHEMABINDING AS
BEGIN
  INSERT INTO @results(Value, NumBytes)
  SELECT CAST(CAST({Reverse}(Value) AS VARBINARY(MAX)) AS {VarType}), NumBytes
  FROM [dbo].[{FromBytes_VARBINARY}](@offset, @data);

  RETURN;
END;
";

        m_Base.ExecuteCmd( sharCmd, aSubstPairs );
      }
      else
      {
        m_Base.ExecuteCmd( ProcBase.MakeDropFunctionCmd( "{DeclareName}" ), aSubstPairs );
      }
    }

    /// <summary>
    /// Declare ValueFromBytes (TEXT meaning NVarChar, Xml).
    /// </summary>
    protected void DeclareValueFromBytes_TXT( bool bCreate, SqlDbType eSqlType )
    {
      // Used for DATETIME2, FLOAT and REAL, whose ToBytes functions store them as NVARCHAR text.
      // There is no Reverse flag because text is never reversed.
      var aSubstPairs = new
      {
        DeclareName = DeclareValueFromBytesName( bCreate, eSqlType )
        ,
        VarType = ProcBase.GetSqlTypeName( eSqlType )
      };

      if( bCreate )
      {
        // Reads the record through FromBytes_NVARCHAR and lets CAST parse the text back into
        // {VarType}. NumBytes is passed through unchanged, so a NULL record still advances by 4.
        var sharCmd = @"
CREATE FUNCTION [dbo].[{DeclareName}]
(
  @offset INT,
  @data VARBINARY(MAX)
)
RETURNS @results TABLE
(
  Value {VarType},
  NumBytes INT
)
WITH SCHEMABINDING AS
BEGIN
  INSERT INTO @results(Value, NumBytes)
  SELECT CAST(Value AS {VarType}), NumBytes
  FROM [dbo].[{FromBytes_NVARCHAR}](@offset, @data);

  RETURN;
END;
";

        m_Base.ExecuteCmd( sharCmd, aSubstPairs );
      }
      else
      {
        m_Base.ExecuteCmd( ProcBase.MakeDropFunctionCmd( "{DeclareName}" ), aSubstPairs );
      }
    }

    /// <summary>
    /// Declare DateTimeToBytes.
    /// </summary>
    protected void DeclareDateTimeToBytes( bool bCreate )
    {
      // This uses an array of KeyValuePair instead of an anonymous object, and ExecuteCmd accepts
      // both forms here.
      var aSubstPairs = new[] { new KeyValuePair<string, object>( "DeclareName", DeclareValueToBytesName( bCreate, SqlDbType.DateTime2 ) ) };

      if( bCreate )
      {
        // Storing the date as text with a fixed style lets DeclareDateTimeFromBytes recover it
        // with a plain CAST from NVARCHAR.
        var sharCmd = @"
CREATE FUNCTION [dbo].[{DeclareName}](@value DATETIME2)
RETURNS VARBINARY(MAX)
WITH SCHEMABINDING AS
BEGIN
  DECLARE @data VARBINARY(MAX);

  -- ODBC canonical with milliseconds
  SET @data = [dbo].[{ToBytes_NVARCHAR}](CONVERT(NVARCHAR(MAX), @value, 121));

  RETURN @data;
END;
";

        m_Base.ExecuteCmd( sharCmd, aSubstPairs );
      }
      else
      {
        m_Base.ExecuteCmd( ProcBase.MakeDropFunctionCmd( "{DeclareName}" ), aSubstPairs );
      }
    }

    /// <summary>
    /// Declare DateTimeFromBytes.
    /// </summary>
    protected void DeclareDateTimeFromBytes( bool bCreate )
    {
      // This must stay paired with the text encoding used in DeclareDateTimeToBytes.
      DeclareValueFromBytes_TXT( bCreate, SqlDbType.DateTime2 );
    }

    /// <summary>
    /// Declare DoubleToBytes.
    /// </summary>
    protected void DeclareDoubleToBytes( bool bCreate )
    {
      var aSubstPairs = new[] { new KeyValuePair<string, object>( "DeclareName", DeclareValueToBytesName( bCreate, SqlDbType.Float ) ) };

      if( bCreate )
      {
        // CONVERT style 2 writes a float as 16 digits in scientific notation, so the text parses
        // back through DeclareDoubleFromBytes.
        var sharCmd = @"
CREATE FUNCTION [dbo].[{DeclareName}](@value FLOAT)
RETURNS VARBINARY(MAX)
WITH SCHEMABINDING AS
BEGIN
  DECLARE @data VARBINARY(MAX);

  SET @data = [dbo].[{ToBytes_NVARCHAR}](CONVERT(NVARCHAR(MAX), @value, 2));

  RETURN @data;
END;
";

        m_Base.ExecuteCmd( sharCmd, aSubstPairs );
      }
      else
      {
        m_Base.ExecuteCmd( ProcBase.MakeDropFunctionCmd( "{DeclareName}" ), aSubstPairs );
      }
    }

    /// <summary>
    /// Declare DoubleFromBytes.
    /// </summary>
    protected void DeclareDoubleFromBytes( bool bCreate )
    {
      // This reads back the style-2 text written by DeclareDoubleToBytes.
      DeclareValueFromBytes_TXT( bCreate, SqlDbType.Float );
    }



    /// <summary>
    /// Declare SingleToBytes.
    /// </summary>
    protected void DeclareSingleToBytes( bool bCreate )
    {
      var aSubstPairs = new[] { new KeyValuePair<string, object>( "DeclareName", DeclareValueToBytesName( bCreate, SqlDbType.Real ) ) };

      if( bCreate )
      {
        // REAL uses the same style-2 text form as FLOAT, and DeclareSingleFromBytes parses it back
        // the same way.
        var sharCmd = @"
CREATE FUNCTION [dbo].[{DeclareName}](@value REAL)
RETURNS VARBINARY(MAX)
WITH SCHEMABINDING AS
BEGIN
  DECLARE @data VARBINARY(MAX);

  SET @data = [dbo].[{ToBytes_NVARCHAR}](CONVERT(NVARCHAR(MAX), @value, 2));

  RETURN @data;
END;
";

        m_Base.ExecuteCmd( sharCmd, aSubstPairs );
      }
      else
      {
        m_Base.ExecuteCmd( ProcBase.MakeDropFunctionCmd( "{DeclareName}" ), aSubstPairs );
      }
    }

    /// <summary>
    /// Declare SingleFromBytes.
    /// </summary>
    protected void DeclareSingleFromBytes( bool bCreate )
    {
      DeclareValueFromBytes_TXT( bCreate, SqlDbType.Real );
    }


    /// <summary>
    /// Declare GuidToBytes.
    /// </summary>
    protected void DeclareGuidToBytes( bool bCreate )
    {
      var aSubstPairs = new { DeclareName = DeclareValueToBytesName( bCreate, SqlDbType.UniqueIdentifier ) };

      if( bCreate )
      {
        // SQL Server stores the first three GUID groups (4, 2 and 2 bytes) little-endian.
        // Reversing each group puts the 16 bytes in the order of the GUID's text form, and the
        // last 8 bytes are already in that order. The framed record is 20 bytes.
        var sharCmd = @"
CREATE FUNCTION [dbo].[{DeclareName}](@value UNIQUEIDENTIFIER)
RETURNS VARBINARY(MAX)
WITH SCHEMABINDING AS
BEGIN
  DECLARE @binGuid VARBINARY(MAX) = CAST(@value AS VARBINARY(MAX));

  DECLARE @part1 VARBINARY(MAX) = CAST(REVERSE(SUBSTRING(@binGuid, 1, 4)) AS VARBINARY(MAX));
  DECLARE @part2 VARBINARY(MAX) = CAST(REVERSE(SUBSTRING(@binGuid, 5, 2)) AS VARBINARY(MAX));
  DECLARE @part3 VARBINARY(MAX) = CAST(REVERSE(SUBSTRING(@binGuid, 7, 2)) AS VARBINARY(MAX));
  DECLARE @part4 VARBINARY(MAX) = SUBSTRING(@binGuid, 9, 8);

  DECLARE @data VARBINARY(MAX) = [dbo].[{ToBytes_VARBINARY}](@part1 + @part2 + @part3 + @part4);

  RETURN @data;
END;
";

        m_Base.ExecuteCmd( sharCmd
          , aSubstPairs );
      }
      else
      {
        m_Base.ExecuteCmd( ProcBase.MakeDropFunctionCmd( "{DeclareName}" )
          , aSubstPairs );
      }
    }

    /// <summary>
    /// Declare GuidFromBytes.
    /// </summary>
    protected void DeclareGuidFromBytes( bool bCreate )
    {
      var aSubstPairs = new { DeclareName = DeclareValueFromBytesName( bCreate, SqlDbType.UniqueIdentifier ) };

      if( bCreate )
      {
        // Applies the same three group reversals, which undo themselves, before casting back to
        // UNIQUEIDENTIFIER. A NULL record leaves @binGuid NULL, so every part and the result are
        // NULL, and @numBytes is 4.
        var sharCmd = @"
CREATE FUNCTION [dbo].[{DeclareName}]
(
  @offset INT, @data VARBINARY(MAX)
)
RETURNS @results TABLE
(
  Value UNIQUEIDENTIFIER,
  NumBytes INT
)
WITH SCHEMABINDING AS
BEGIN
  DECLARE @binGuid VARBINARY(MAX);
  DECLARE @numBytes INT;

  SELECT @binGuid = Value, @numBytes = NumBytes
  FROM [dbo].[{FromBytes_VARBINARY}](@offset, @data);

  DECLARE @part1 VARBINARY(MAX) = CAST(REVERSE(SUBSTRING(@binGuid, 1, 4)) AS VARBINARY(MAX));
  DECLARE @part2 VARBINARY(MAX) = CAST(REVERSE(SUBSTRING(@binGuid, 5, 2)) AS VARBINARY(MAX));
  DECLARE @part3 VARBINARY(MAX) = CAST(REVERSE(SUBSTRING(@binGuid, 7, 2)) AS VARBINARY(MAX));
  DECLARE @part4 VARBINARY(MAX) = SUBSTRING(@binGuid, 9, 8);

  INSERT INTO @results(Value, NumBytes)
  VALUES (CAST((@part1 + @part2 + @part3 + @part4) AS UNIQUEIDENTIFIER), @numBytes);

  RETURN;
END;
";

        m_Base.ExecuteCmd( sharCmd
          , aSubstPairs );
      }
      else
      {
        m_Base.ExecuteCmd( ProcBase.MakeDropFunctionCmd( "{DeclareName}" )
          , aSubstPairs );
      }
    }


    /// <summary>
    /// Declare GuidToBulkBinary.
    /// </summary>
    protected void DeclareGuidToBulkBinary( bool bCreate )
    {
      var aSubstPairs = new { DeclareName = DeclareValueToBulkBinaryName( bCreate, SqlDbType.UniqueIdentifier ) };

      if( bCreate )
      {
        // Produces the same bytes as the ToBytes function for UNIQUEIDENTIFIER because it
        // delegates to it.
        var sharCmd = @"
CREATE FUNCTION [dbo].[{DeclareName}](@value UNIQUEIDENTIFIER)
RETURNS VARBINARY(MAX)
WITH SCHEMABINDING AS
BEGIN
  DECLARE @data VARBINARY(MAX);

  SET @data = [dbo].[{ToBytes_UNIQUEIDENTIFIER}](@value);

  RETURN @data;
END;
";

        m_Base.ExecuteCmd( sharCmd
          , aSubstPairs );
      }
      else
      {
        m_Base.ExecuteCmd( ProcBase.MakeDropFunctionCmd( "{DeclareName}" )
          , aSubstPairs );
      }
    }

    /// <summary>
    /// Declare ValueToBulkBinary.
    /// </summary>
    protected void DeclareValueToBulkBinary( bool bCreate, SqlDbType eSqlType, bool bReverse )
    {
      // bReverse needs to be set here not in the method!; see "FromBytes + ToBytes".
      var aSubstPairs = new
      {
        DeclareName = DeclareValueToBulkBinaryName( bCreate, eSqlType )
        ,
        VarType = ProcBase.GetSqlTypeName( eSqlType )
        ,
        Reverse = bReverse ? "REVERSE" : ""
      };

      if( bCreate )
      {
        // The body matches DeclareValueToBytes, but DeclareAll also passes DATETIME2, FLOAT and
        // REAL here. Those types are written as their raw binary form (FLOAT and REAL reversed),
        // not as the text form that their ToBytes functions use.
        var sharCmd = @"
CREATE FUNCTION [dbo].[{DeclareName}](@value {VarType})
RETURNS VARBINARY(MAX)
WITH SCHEMABINDING AS
BEGIN
  DECLARE @data VARBINARY(MAX);

  SET @data = [dbo].[{ToBytes_VARBINARY}](CAST({Reverse}(CAST(@value AS VARBINARY(MAX))) AS VARBINARY(MAX)));

  RETURN @data;
END;
";

        m_Base.ExecuteCmd( sharCmd, aSubstPairs );
      }
      else
      {
        m_Base.ExecuteCmd( ProcBase.MakeDropFunctionCmd( "{DeclareName}" ), aSubstPairs );
      }
    }


    /// <summary>
    /// The three Declare*Name helpers register names through ProcBase under ProcArchive's type. The
    /// Make*Name methods give the bare names that the SQL placeholders use.
    /// </summary>
    protected string DeclareValueToBytesName( bool bCreate, SqlDbType eSqlType )
    {
      return m_Base.DeclareFuncName( bCreate, typeof( ProcArchive ), MakeValueToBytesName( eSqlType ) );
    }

    protected string DeclareValueFromBytesName( bool bCreate, SqlDbType eSqlType )
    {
      return m_Base.DeclareFuncName( bCreate, typeof( ProcArchive ), MakeValueFromBytesName( eSqlType ) );
    }

    protected string DeclareValueToBulkBinaryName( bool bCreate, SqlDbType eSqlType )
    {
      return m_Base.DeclareFuncName( bCreate, typeof( ProcArchive ), MakeValueToBulkBinaryName( eSqlType ) );
    }

    /// <summary>
    /// The type name is requested without a length, so every length of a type maps to one function
    /// name.
    /// </summary>
    static public string MakeValueToBytesName( SqlDbType eSqlType )
    {
      return String.Format( "ToBytes_{0}", ProcBase.GetSqlTypeName( eSqlType, ProcBase.SqlTypeStrFlags.WithoutLen ) );
    }

    static public string MakeValueFromBytesName( SqlDbType eSqlType )
    {
      return String.Format( "FromBytes_{0}", ProcBase.GetSqlTypeName( eSqlType, ProcBase.SqlTypeStrFlags.WithoutLen ) );
    }

    static public string MakeValueToBulkBinaryName( SqlDbType eSqlType )
    {
      return String.Format( "ToBulk_{0}", ProcBase.GetSqlTypeName( eSqlType, ProcBase.SqlTypeStrFlags.WithoutLen ) );
    }

    #endregion
  }

}
