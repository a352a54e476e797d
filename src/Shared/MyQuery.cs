using System.Data;
using System.Data.OleDb;
using System.Windows;
using System.Collections.Generic;
using System;
using System.IO;
using System.Text;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Diagnostics;
using Excel = Microsoft.Office.Interop.Excel;
namespace Shared
{
  public class MyQuery
  {
    /// <summary>
    /// true se la query avr euscesso
    /// </summary>
    public bool Status = false;
    /// <summary>
    /// Numeri di campi
    /// </summary>
    public int FieldCount = 0;
    /// <summary>
    /// Numeri di righe
    /// </summary>
    public int RowCount = 0;
    /// <summary>
    /// Query string
    /// </summary>
    string SQLQueryString;
    bool QueryStep;
    string[] FieldsName;
    string[] FieldsValue;
    /// <summary>
    /// Reader della query
    /// </summary>
    public OleDbDataReader OleReader;
    /// <summary>
    /// Classe connection
    /// </summary>
    public MyConnect db;
    /// <summary>
    /// ultimo errore
    /// </summary>
    public string LastError = string.Empty;
    /// <summary>
    /// array di true se il campo deve aver un valore null
    /// </summary>
    bool[] FieldNull;
    /// <summary>
    /// query command
    /// </summary>
    OleDbCommand SQLQueryCommand = null;
    System.Globalization.NumberFormatInfo nfi = CultureInfo.CurrentCulture.NumberFormat;
    /// <summary>
    /// memorizza i parametri passati con formato YYYY-mm_dd per eseguire le modifiche sui cursori
    /// </summary>
    List<QueryParameter> PassedParamToFilters = new List<QueryParameter>();
    List<QueryParameter> UserFilterParameter = new List<QueryParameter>();
    CommonHelpers dateConv = new CommonHelpers();
    /// <summary>
    /// Esegue la query passata come paramentro e posiziona il record pointer su inizio file
    /// </summary>
    /// <param name="db"> db attivo</param>
    /// <param name="SqlCommand"> SQL Command</param>
    /// <param name="parameter"> Elenco dei parametri</param>
    /// <param name="Step"> Posizione del file</param>
    public MyQuery(MyConnect db, String SqlCommand, List<QueryParameter> parameter, bool Step)
    {
      try
      {
        this.db = db;
        SQLQueryString = SqlCommand.Replace('`', db.Separator[(int)db.DATABASE]);
        QueryStep = Step;
        SQLQueryCommand = new OleDbCommand(SQLQueryString, db.db);
        SQLQueryCommand.UpdatedRowSource = UpdateRowSource.None;
        foreach (QueryParameter o in parameter)
        {
          QueryParameter p = new QueryParameter();
          p.Name = o.Name;
          p.Value = o.Value;
          PassedParamToFilters.Add(p);
          SQLQueryCommand.Parameters.Add(new OleDbParameter(o.Name, o.Value));
        }
        OleReader = SQLQueryCommand.ExecuteReader();
        db.OpenedQuery.Add(this);
        RowCount = OleReader.RecordsAffected;
        FieldCount = OleReader.FieldCount;
        FieldsName = new String[FieldCount];
        FieldsValue = new String[FieldCount];
        FieldNull = new Boolean[FieldCount];
        for (int i = 0; i < FieldCount; i++)
        {
          FieldsName[i] = OleReader.GetName(i);
          FieldsValue[i] = string.Empty;
          FieldNull[i] = false;
        }
        if (Step) Skip();
      }
      catch (Exception eError)
      {
        LastError = eError.Message;
        FileWriter.WriteError(eError.Message + "\r\nQuery Command =" + SqlCommand);
        Status = false;
      }
    }
    public MyQuery(MyConnect db, DbTransaction transaction, String SqlCommand, List<QueryParameter> parameter, bool Step)
    {
      try
      {
        this.db = db;
        SQLQueryString = SqlCommand.Replace('`', db.Separator[(int)db.DATABASE]);
        QueryStep = Step;
        SQLQueryCommand = new OleDbCommand(SQLQueryString, db.db);
        SQLQueryCommand.UpdatedRowSource = UpdateRowSource.Both;
        foreach (QueryParameter o in parameter)
        {
          QueryParameter p = new QueryParameter();
          p.Name = o.Name;
          p.Value = o.Value;
          PassedParamToFilters.Add(p);
          SQLQueryCommand.Parameters.Add(new OleDbParameter(o.Name, o.Value));
        }
        SQLQueryCommand.Transaction = transaction.GetTransaction();
        OleReader = SQLQueryCommand.ExecuteReader();
        db.OpenedQuery.Add(this);
        RowCount = OleReader.RecordsAffected;
        FieldCount = OleReader.FieldCount;
        FieldsName = new String[FieldCount];
        FieldsValue = new String[FieldCount];
        FieldNull = new Boolean[FieldCount];
        for (int i = 0; i < FieldCount; i++)
        {
          FieldsName[i] = OleReader.GetName(i);
          FieldsValue[i] = string.Empty;
          FieldNull[i] = false;
        }
        if (Step) Skip();
      }
      catch (Exception eError)
      {
        LastError = eError.Message;
        FileWriter.WriteError(eError.Message + "\r\nQuery Command =" + SqlCommand);
        Status = false;
      }
    }
    /// <summary>
    /// Imposta i parametri della query attivo quando i dati del cursore cambia
    /// </summary>
    /// <param name="par">elenco parametri</param>
    public void SetRowChangeParameter(List<QueryParameter> par)
    {
      PassedParamToFilters.Clear();
      foreach (QueryParameter o in par)
      {
        QueryParameter p = new QueryParameter();
        p.Name = o.Name;
        p.Value = o.Value;
        PassedParamToFilters.Add(p);
      }
    }
    /// <summary>
    /// Imposta il parametro per il fltro impostato dall'utila
    /// </summary>
    /// <param name="par"></param>
    public void SetUserFilterParameter(List<QueryParameter> par)
    {
      UserFilterParameter.Clear();
      foreach (QueryParameter o in par)
      {
        QueryParameter p = new QueryParameter();
        p.Name = o.Name;
        p.Value = o.Value;
        UserFilterParameter.Add(p);
      }
    }
    /// <summary>
    /// Esegue la query passata come paramentro e posiziona il record pointer su inizio file
    /// </summary>
    /// <param name="SqlCommand"> SQL Command</param>
    /// <param name="Step"> Posizione del file</param>
    /// <returns>true se tutto ok</returns>
    public bool SetQueryStringTbl(String SqlCommand, bool Step = false)
    {
      bool ret = false;
      try
      {
        string temp = SqlCommand.Replace('`', db.Separator[(int)db.DATABASE]);
        this.FreeQuery();
        SQLQueryCommand = new OleDbCommand(temp, db.db);
        SQLQueryCommand.UpdatedRowSource = UpdateRowSource.Both;
        foreach (QueryParameter o in PassedParamToFilters)
        {
          SQLQueryCommand.Parameters.Add(new OleDbParameter(o.Name, o.Value));
        }
        foreach (QueryParameter o in UserFilterParameter)
        {
          SQLQueryCommand.Parameters.Add(new OleDbParameter(o.Name, o.Value));
        }
        OleReader = SQLQueryCommand.ExecuteReader();
        RowCount = OleReader.RecordsAffected;
        FieldCount = OleReader.FieldCount;
        for (int i = 0; i < FieldCount; i++)
        {
          FieldsName[i] = OleReader.GetName(i);
          FieldsValue[i] = string.Empty;
          FieldNull[i] = false;
        }
        SQLQueryString = SqlCommand;
        if (Step) Skip();
        ret = true;
        Status = true;
      }
      catch (Exception eError)
      {
        LastError = eError.Message;
        FileWriter.WriteError(eError.Message + "\r\nQuery Command =" + SqlCommand);
        Status = false;
      }
      return ret;
    }
    /// <summary>
    /// Ricarica la query corrente senza cambiare i paramentri.
    /// </summary>
    /// <param name="Step"> Posizione del file</param>
    /// <returns>true se tutto ok</returns>
    public bool Refresh(bool Step = false)
    {
      return SetQueryStringTbl(SQLQueryString, Step);
    }
    /// <summary>
    /// Restituisce la mia query string
    /// </summary>
    /// <returns></returns>
    public string GetQueryString()
    {
      return SQLQueryString;
    }
    /// <summary>
    /// Cheir il contenuro del buffer
    /// </summary>
    public void ClearFieldsInfo()
    {
      int i = 0;
      foreach (string Field in FieldsName)
      {
        FieldsValue[i++] = string.Empty;
      }
    }
    /// <summary>
    /// Restituisce il valore del campo richiesto
    /// </summary>
    /// <param name="FieldName">Nome del campo</param>
    /// <returns>campo</returns>
    public string FieldGet(String FieldName)
    {
      return OleReader[FieldName].ToString();
    }
    /// <summary>
    /// restituisce il contenuto del buffer
    /// </summary>
    /// <param name="FieldName"></param>
    /// <returns></returns>
    public string FieldGetBuffer(string FieldName)
    {
      int i = 0;
      foreach (string Field in FieldsName)
      {
        if (Field == FieldName)
        {
          return FieldsValue[i];
        }
        i++;
      }
      return string.Empty;
    }

    public double FieldGetDouble(String FieldName)
    {
      double r;
      double.TryParse(OleReader[FieldName].ToString(), out r);
      return r;
    }
    /// <summary>
    /// Restiuisce la data nel fromato (GG/MM/AAAA)
    /// </summary>
    /// <param name="FieldName"></param>
    /// <returns></returns>
    public DateTime FieldGetDate(String FieldName)
    {
      return dateConv.ParseDateString(OleReader[FieldName].ToString());
    }
    public bool FieldGetBool(String FieldName)
    {
      bool ret;
      bool.TryParse(OleReader[FieldName].ToString(), out ret);
      return ret;
    }
    /// <summary>
    /// Resituisce il tipo del campo richiesto
    /// </summary>
    /// <param name="FieldPos">Posizione del campo nel cursore</param>
    /// <returns></returns>
    public string GetType(int FieldPos)
    {
      return OleReader.GetDataTypeName(FieldPos);
    }
    /// <summary>
    /// Restituisce il valore del campo in formato string
    /// </summary>
    /// <param name="FieldPos">Posizione del campo nel cursore</param>
    /// <returns>campo</returns>
    public string FieldGet(int FieldPos)
    {
      if (FieldCount > FieldPos)
      {
        string Tipo = OleReader.GetDataTypeName(FieldPos);
        if (!OleReader.IsDBNull(FieldPos))
        {
          if ((Tipo == "CHAR") || (Tipo == "VARCHAR") || (Tipo == "TEXT") || (Tipo == "TINYTEXT") || (Tipo == "LONGTEXT"))
            return OleReader.GetString(FieldPos);
          if ((Tipo == "DECIMAL") || (Tipo == "NUMBER") || (Tipo == "NUMERIC"))
            return OleReader.GetDecimal(FieldPos).ToString();
          if (Tipo == "SMALLINT")
            return OleReader.GetInt16(FieldPos).ToString();
          if ((Tipo == "INTEGER") || (Tipo == "MEDIUMINT"))
            return OleReader.GetInt32(FieldPos).ToString();
          if ((Tipo == "FLOAT") || (Tipo == "DOUBLE") || (Tipo == "DOUBLE PRECISION") || (Tipo == "REAL") || (Tipo == "BINARY_FLOAT") || (Tipo == "BINARY_DOUBLE"))
            return OleReader.GetDouble(FieldPos).ToString();
          if (Tipo == "BOOLEAN")
            return OleReader.GetBoolean(FieldPos).ToString().ToLower() == "true" ? "1" : "0";
          if ((Tipo == "DATE") || (Tipo == "DATETIME") || (Tipo == "YEAR") || (Tipo == "TIMESTAMP") || (Tipo == "TIME"))
            return dateConv.FormatDateTimeFull(OleReader.GetDateTime(FieldPos));
          return OleReader.GetString(FieldPos);
        }
        return string.Empty;
      }
      return string.Empty;
    }

    /// <summary>
    /// Inserisce il valore nela posizione richiesta del buffer
    /// </summary>
    /// <param name="Pos">Posizione del campo nel buffer</param>
    /// <param name="Value">valore del campo</param>
    /// <returns>false si errore</returns>
    public bool FieldPut(int Pos, string Value)
    {
      bool ret = FieldCount > Pos;
      if (ret)
        FieldsValue[(int)Pos] = Value;
      return ret;
    }
    /// <summary>
    /// Inserisce il valore nela posizione richiesta del buffer
    /// </summary>
    /// <param name="FieldName">nom del campo nel buffer</param>
    /// <param name="Value">valore del campo</param>
    /// <returns>false si errore</returns>
    public bool FieldPut(string FieldName, string Value)
    {
      bool ret = false;
      int i = 0;
      foreach (string Field in FieldsName)
      {
        if (Field == FieldName)
        {
          FieldsValue[i] = Value;
          ret = true;
          break;
        }
        i++;
      }
      return ret;
    }
    /// <summary>
    /// Inserisce il valore nela posizione richiesta del buffer
    /// </summary>
    /// <param name="Pos">Posizione del campo nel buffer</param>
    /// <param name="Value">valore del campo</param>
    /// <returns>false si errore</returns>
    public bool FieldPut(int Pos, double Value, int Decimal = 0, bool setNull = false)
    {
      bool ret = FieldCount > Pos;
      if (ret)
      {
        if (Value == 0)
        {
          if (setNull) { FieldNull[Pos] = setNull; FieldsValue[Pos] = string.Empty; }
          else
            FieldsValue[Pos] = "0";
        }
        else if (db.GetDatabaseType() == "MYSQL")
          FieldsValue[Pos] = Value.ToString("F" + Decimal.ToString()).Replace(nfi.NumberGroupSeparator, string.Empty).Replace(',', '.');
        else
          FieldsValue[Pos] = Value.ToString("F" + Decimal.ToString()).Replace(nfi.NumberGroupSeparator, string.Empty);
        ret = true;
      }
      return ret;
    }

    /// <summary>
    /// Inserisce il valore nela posizione richiesta del buffer
    /// </summary>
    /// <param name="FieldName">nom del campo nel buffer</param>
    /// <param name="Value">valore del campo</param>
    /// <returns>false si errore</returns>
    public bool FieldPut(string FieldName, double Value, int Decimal = 0, bool setNull = false)
    {
      bool ret = false;
      int i = 0;
      foreach (string Field in FieldsName)
      {
        if (Field == FieldName)
        {
          if (Value == 0)
          {
            if (setNull) { FieldNull[i] = setNull; FieldsValue[i] = string.Empty; }
            else
              FieldsValue[i] = "0";
          }
          else if (db.GetDatabaseType() == "MYSQL")
            FieldsValue[i] = Value.ToString("F" + Decimal.ToString()).Replace(nfi.NumberGroupSeparator, string.Empty).Replace(',', '.');
          else
            FieldsValue[i] = Value.ToString("F" + Decimal.ToString()).Replace(nfi.NumberGroupSeparator, string.Empty);
          ret = true;
          break;
        }
        i++;
      }
      return ret;
    }
    /// <summary>
    /// Inserisce il valore nela posizione richiesta del buffer
    /// </summary>
    /// <param name="FieldName">nom del campo nel buffer</param>
    /// <param name="Value">valore del campo</param>
    /// <param name="setNull">se il campo deve essere nullo</param>
    /// <returns>false si errore</returns>
    public bool FieldPut(string FieldName, string Value, bool setNull)
    {
      bool ret = false;
      int i = 0;
      foreach (string Field in FieldsName)
      {
        if (Field == FieldName)
        {
          FieldsValue[(int)i] = Value;
          if (Value == string.Empty)
            FieldNull[i] = setNull;
          ret = true;
          break;
        }
        i++;
      }
      return ret;
    }
    /// <summary>
    /// A number given as the text of a form field: stored with the given decimals; an empty or
    /// non-numeric text is stored as text (null when empty and setNull).
    /// </summary>
    public bool FieldPut(string FieldName, string Value, int Decimal, bool setNull)
    {
      double number;
      if (Value != string.Empty && double.TryParse(Value, out number))
        return FieldPut(FieldName, number, Decimal, setNull);
      return FieldPut(FieldName, Value, setNull);
    }

    public bool FieldPutDate(string FieldName, string Value)
    {
      bool ret = false;
      int i = 0;
      foreach (string Field in FieldsName)
      {
        if (Field == FieldName)
        {
          if (Value == string.Empty)
          {
            FieldsValue[i] = string.Empty;
            FieldNull[i] = true;
          }
          else
          if (dateConv.ParseDateString(Value).Year == 1)
          {
            FieldsValue[i] = string.Empty;
            FieldNull[i] = true;
          }
          else
            FieldsValue[i] = dateConv.FormatDateSlashed(dateConv.ParseDateString(Value));
          ret = true;
          break;
        }
        i++;
      }
      return ret;
    }
    /// <summary>
    /// Inserisce il valore di tipo data/ora cosi' come passato, nullo se vuoto o non valido
    /// </summary>
    /// <param name="FieldName"></param>
    /// <param name="Value"></param>
    /// <returns></returns>
    public bool FieldPutDateTime(string FieldName, string Value)
    {
      bool ret = false;
      int i = 0;
      foreach (string Field in FieldsName)
      {
        if (Field == FieldName)
        {
          if (Value == string.Empty)
          {
            FieldsValue[i] = string.Empty;
            FieldNull[i] = true;
          }
          else
          if (dateConv.ParseDateString(Value).Year == 1)
          {
            FieldsValue[i] = string.Empty;
            FieldNull[i] = true;
          }
          else
            FieldsValue[i] = Value;
          ret = true;
          break;
        }
        i++;
      }
      return ret;
    }
    /// <summary>
    /// Inserisce il valore nela posizione richiesta del buffer
    /// </summary>
    /// <param name="FieldName">nom del campo nel buffer</param>
    /// <param name="Value">valore del campo</param>
    /// <returns>false si errore</returns>
    public bool FieldPut(string FieldName, DateTime Value)
    {
      return FieldPutDate(FieldName, Value);
    }

    /// <summary>
    /// Inserisce il valore nela posizione richiesta del buffer
    /// </summary>
    /// <param name="FieldName">nom del campo nel buffer</param>
    /// <param name="Value">valore del campo</param>
    /// <returns>false si errore</returns>
    public bool FieldPutDate(string FieldName, DateTime Value)
    {
      bool ret = false;
      int i = 0;
      foreach (string Field in FieldsName)
      {
        if (Field == FieldName)
        {
          if (Value.Year == 1)
          {
            FieldsValue[i] = string.Empty;
            FieldNull[i] = true;
          }
          else
            FieldsValue[i] = dateConv.FormatDateSlashed(Value);
          ret = true;
          break;
        }
        i++;
      }
      return ret;
    }

    /// <summary>
    /// Restituisce il nome del campo richiesto
    /// </summary>
    /// <param name="Pos">Posizione del campo nel cursore</param>
    /// <returns>nome del campo</returns>
    public string FieldName(int Pos)
    {
      if ((FieldCount > Pos) && (Pos >= 0))
        return FieldsName[Pos];
      return string.Empty;
    }
    /// <summary>
    /// Restituisce la posione in base al nome del campo
    /// </summary>
    /// <param name="FieldName">Nome del campo</param>
    /// <returns></returns>
    public int FieldPos(string FieldName)
    {
      int i = 0;
      foreach (string Field in FieldsName)
      {
        if (Field == FieldName)
        {
          return i;
        }
        i++;
      }
      return -1;
    }
    public void SetNull(string fieldName)
    {
      int iPos = FieldPos(fieldName);
      if (iPos >= 0)
      {
        FieldNull[iPos] = true;
      }
    }
    /// <summary>
    /// Sposta il cursore al prossimo record e legge il proosimo contenuto 
    /// nel record pointer
    /// </summary>
    /// <returns>false nello status se righe finite</returns>
    public bool Skip()
    {
      if (OleReader.HasRows)
      {
        Status = OleReader.Read();
        if (Status)
        {
          FillFieldsValue();
        }
      }
      else
      {
        ClearFieldsInfo();
        Status = false;
      }
      return Status;
    }
    public void FillFieldsValue()
    {
      int i = 0;
      foreach (string Field in FieldsName)
      {
        FieldsValue[i] = OleReader[Field].ToString();
        i++;
      }
    }
    /// <summary>
    /// Imposta la chiusura del cursore al commit in base al tipo di database
    /// </summary>
    public void CursorCloseOnCommit(DbTransaction transaction)
    {
      try
      {
        if (db.GetDatabaseType() == "MYSQL")
        {
          List<QueryParameter> par = new List<QueryParameter>();
          this.Execute("SET AUTOCOMMIT COMMIT ON", par, transaction);
        }
      }
      catch (Exception eError)
      {
        LastError = eError.Message;
        Status = false;
      }
    }
    /// <summary>
    /// Inserisce un nuovo record nella tabella in base ai campi del buffer
    /// </summary>
    /// <param name="Table">Tabella di inserimento</param>
    /// <returns>true se inserimento avvenuto</returns>
    public int Insert(String Table, DbTransaction transaction)
    {
      int RowsAffected = -1;
      try
      {
        String SqlTempCommand = String.Format("INSERT INTO {0} ( ", Table);
        for (int i = 0; i < FieldCount; i++)
        {
          if ((FieldsValue[i] != null) && (FieldsValue[i] != string.Empty))
          {
            SqlTempCommand = SqlTempCommand + db.Separator[(int)db.DATABASE] + FieldsName[i] + db.Separator[(int)db.DATABASE] + ",";
          }
        }
        SqlTempCommand = SqlTempCommand.Substring(0, SqlTempCommand.Length - 1);

        SqlTempCommand = SqlTempCommand + ") VALUES (";
        for (int i = 0; i < FieldCount; i++)
        {
          if ((FieldsValue[i] != null) && (FieldsValue[i] != string.Empty))
          {
            SqlTempCommand = SqlTempCommand + "?,";
          }
        }
        SqlTempCommand = SqlTempCommand.Substring(0, SqlTempCommand.Length - 1) + ")";
        OleDbCommand Comando = new OleDbCommand(SqlTempCommand, db.db);
        Comando.Transaction = transaction.GetTransaction();
        for (int i = 0; i < FieldCount; i++)
        {
          if ((FieldsValue[i] != null) && (FieldsValue[i] != string.Empty))
          {
            Comando.Parameters.Add(new OleDbParameter(FieldsName[i], FieldsValue[i]));
          }
        }
        RowsAffected = Comando.ExecuteNonQuery();
        Status = RowsAffected >= 0;
      }
      catch (Exception eError)
      {
        LastError = eError.Message;
        FileWriter.WriteError(eError.Message + "\r\nQuery Command =" + SQLQueryString);
        Status = false;
      }
      return RowsAffected;
    }
    /// <summary>
    /// Modifica o meno il record  se si compila WhereCommand il Campo updated
    /// dovrebbe essere impostato nella query 
    /// </summary>
    /// <param name="Table"> Tabella da Aggiornare</param>
    /// <param name="WhereCommand">Where Command</param>
    /// <returns>true se tutto ok</returns>
    public int Update(String Table, String WhereCommand, List<QueryParameter> par, DbTransaction transaction)
    {
      int RowsAffected = -1;
      String SqlTempCommand = string.Empty;
      try
      {
        string TempWhereCommr = WhereCommand.Replace('`', db.Separator[(int)db.DATABASE]);
        SqlTempCommand = String.Format("UPDATE {0} SET ", Table);
        for (int i = 0; i < FieldCount; i++)
        {
          if ((FieldsValue[i] != null) && (FieldsValue[i] != string.Empty))
          {
            SqlTempCommand = SqlTempCommand + db.Separator[(int)db.DATABASE] + FieldsName[i] + db.Separator[(int)db.DATABASE] + "= ?,";
          }
          else if (FieldNull[i])
          {
            SqlTempCommand = SqlTempCommand + db.Separator[(int)db.DATABASE] + FieldsName[i] + db.Separator[(int)db.DATABASE] + "=null,";
          }
        }
        SqlTempCommand = SqlTempCommand.Substring(0, SqlTempCommand.Length - 1);

        SqlTempCommand = SqlTempCommand + " WHERE " + TempWhereCommr;
        OleDbCommand Comando = new OleDbCommand(SqlTempCommand, db.db);
        Comando.Transaction = transaction.GetTransaction();
        for (int i = 0; i < FieldCount; i++)
        {
          if ((FieldsValue[i] != null) && (FieldsValue[i] != string.Empty))
          {
            Comando.Parameters.Add(new OleDbParameter(FieldsName[i], FieldsValue[i]));
          }
        }
        foreach (QueryParameter o in par)
        {
          Comando.Parameters.Add(new OleDbParameter(o.Name, o.Value));
        }
        CursorCloseOnCommit(transaction);
        RowsAffected = Comando.ExecuteNonQuery();
        Status = true;
      }
      catch (Exception eError)
      {
        LastError = eError.Message;
        FileWriter.WriteError(eError.Message + "\r\nQuery Command =" + SqlTempCommand);
        Status = false;
      }
      return RowsAffected;
    }
    /// <summary>
    /// cancella il record in base al WhereCommand alla query fatta in precedenza
    /// </summary>
    /// <param name="Table">tabella interessata</param>
    /// <param name="WhereCommand">nome record</param>
    /// <returns></returns>
    public int Delete(String Table, String WhereCommand, List<QueryParameter> par, DbTransaction transaction)
    {
      int RowsAffected = -1;
      try
      {
        string TempWhereCommr = WhereCommand.Replace('`', db.Separator[(int)db.DATABASE]);
        OleDbCommand maxCmd = new OleDbCommand(String.Format("DELETE FROM {0} WHERE ", Table) + TempWhereCommr, db.db);
        maxCmd.Transaction = transaction.GetTransaction();
        foreach (QueryParameter o in par)
        {
          maxCmd.Parameters.Add(new OleDbParameter(o.Name, o.Value));
        }
        RowsAffected = maxCmd.ExecuteNonQuery();
        Status = true;
      }
      catch (Exception eError)
      {
        LastError = eError.Message;
        FileWriter.WriteError(eError.Message + "\r\nQuery Command =" + SQLQueryString);
        Status = false;
      }
      return RowsAffected;
    }
    /// <summary>
    /// esegue un comando sql generico per aggiornamento e restituisce il numero di righe interessate
    /// </summary>
    /// <param name="SqlCommand">Comando</param>
    /// <returns></returns>
    public int Execute(String SqlCommand, List<QueryParameter> par, DbTransaction transaction)
    {
      int RowsAffected = -1;
      try
      {
        OleDbCommand maxCmd = new OleDbCommand(SqlCommand.Replace('`', db.Separator[(int)db.DATABASE]), db.db);
        maxCmd.Transaction = transaction.GetTransaction();
        foreach (QueryParameter o in par)
        {
          maxCmd.Parameters.Add(new OleDbParameter(o.Name, o.Value));
        }
        RowsAffected = maxCmd.ExecuteNonQuery();
        Status = true;
      }
      catch (Exception eError)
      {
        LastError = eError.Message;
        FileWriter.WriteError(eError.Message + "\r\nQuery Command =" + SqlCommand);
        Status = false;
      }

      return RowsAffected;
    }

    /// <summary>
    /// Chiudio la query e tolgo la risorse allocate
    /// </summary>
    public void FreeQuery()
    {
      if ((OleReader != null) && !OleReader.IsClosed)
      {
        OleReader.Close();
        OleReader = null;
        db.OpenedQuery.Remove(this);
      }
    }
    #region Stampa

    /// <summary>
    /// Cerca di Save to Excel il cursore dalla posizione corrente a fine file.
    /// </summary>
    /// <param name="Parent"></param>
    /// <param name="FullFileName"></param>
    /// <param name="par"></param>
    /// <returns></returns>
    public bool SaveToXls(Window Parent, String FullFileName, List<ItemDescriptor2> par)
    {
      Object oMissing = System.Reflection.Missing.Value;
      bool ret = true;
      LocalizedStrings lText = new LocalizedStrings((string)CommonHelpers.GetSharedValue("Language"));
      try
      {
        ExcelApplication oExcel = (ExcelApplication)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));
        if (oExcel == null)
        {
          DialogService.ShowMessage(Parent, lText.Localize("hError"), lText.Localize("hExcelNotFound"), MessageIcon.Error);
          return false;
        }
        int i = 1;
        int col = 1;
        oExcel.Visible = false;
        ExcelWorkbook oBook = oExcel.Workbooks.Add(oMissing);

        Excel.Worksheet worksheet = (Excel.Worksheet)oBook.Worksheets[1];

        foreach (ItemDescriptor2 o in par)
        {
          worksheet.Cells[i, col++] = o.Desc;
        }
        i++;
        while (Status)
        {
          col = 1;
          foreach (ItemDescriptor2 o in par)
          {
            worksheet.Cells[i, col++] = FieldGet(o.GetNote());
          }
          i++;
          Skip();
        }
        worksheet.Columns.AutoFit();
        oBook.SaveAs(FullFileName, FullFileName.EndsWith(".xlsx", StringComparison.OrdinalIgnoreCase) ? ExcelFileFormat.xlOpenXMLWorkbook : ExcelFileFormat.xlWorkbookNormal, oMissing, oMissing, oMissing, oMissing, ExcelFlag.xlExclusive, oMissing, oMissing, oMissing, oMissing, oMissing);
        oBook.Close(true, oMissing, oMissing); // close our workbook
        oExcel.Quit();
        Marshal.ReleaseComObject(worksheet);
        Marshal.ReleaseComObject(oBook);
        Marshal.ReleaseComObject(oExcel);
        if (DialogService.ConfirmMessage(Parent, lText.Localize("hQuestion"), string.Format(lText.Localize("hStartExcel"), FullFileName), MessageIcon.Question))
        {
          System.Diagnostics.Process.Start(FullFileName);
        }
      }
      catch (Exception eError)
      {
        LastError = eError.Message;
        FileWriter.WriteError(eError.Message + "\r\n" + FullFileName);
        DialogService.ShowMessage(Parent, lText.Localize("hError"), eError.Message, MessageIcon.Error);
        ret = false;
      }
      return ret;
    }
    /// <summary>
    /// Scrive il contenuto in html
    /// </summary>
    /// <param name="FileName"> Nome del file</param>
    /// <param name="title"> Intestazione della tabella</param>
    /// <param name="desc">Caption delle intestazioni, se null viene intestazione</param>
    /// <param name="Field">cursore campo</param>
    /// <param name="max_column">Numero di colonne</param>
    /// <param name="iSum">se true aggiunge la somma, deve avere il numeri di elementi di max_column</param>
    /// <returns></returns>
    public bool SaveToHTML(string FileName, string title, string[] desc, string[] Field, long max_column, bool[] iSum = null)
    {
      bool ret = false;
      FileWriter cFile = null;
      try
      {
        cFile = new FileWriter(FileName, 512);
        if (cFile.Open(FileMode.Create))
        {
          cFile.SetEncoding(Encoding.Default);
          const string SrtStart = "<html><head><title>Grid</title></head><body><table width=\"100%\">";
          const string SrtTitle = "<tr><td align=center style=\"background-color: #9FF781;color: #0B615E; font-weight : bold;\">{0}</td></tr>";
          const string StrHeader = "<tr><td align=center style=\"background-color: #9FF781;color: #0B615E; font-weight : bold;\">";
          const string strMsg1 = "<tr style=\"background-color:{0};\"><td>";
          const string SrtEnd = "</table></body></html>";
          const string strMsgEnd = "</td>";
          const string strMsg3 = "</td></tr>";
          const string strMsg = "<td align=center style=\"background-color: #9FF781;color: #0B615E; font-weight : bold;\">{0}</td>";
          const string strMsgTTTT = "<td>{0}</td>";
          const string strMsgTTTTN = "<td align=right>{0}</td>";

          string quotient, sMsg;
          long iRow = 0;
          double[] SumColumn = new double[max_column];
          for (int i = 0; i < max_column; i++)
          {
            SumColumn[i] = 0;
          }
          sMsg = SrtStart;
          cFile.Write(sMsg, 0, sMsg.Length);
          sMsg = string.Format(SrtTitle, title);
          cFile.Write(sMsg, 0, sMsg.Length);
          cFile.Write(StrHeader, 0, StrHeader.Length);
          cFile.Write(strMsg1, 0, strMsg1.Length);
          cFile.Write(strMsgEnd, 0, strMsgEnd.Length);
          for (int i = 0; i < max_column; i++)
          {
            sMsg = string.Format(strMsg, (desc != null) ? desc[i] : FieldsName[i]);
            cFile.Write(sMsg, 0, sMsg.Length);
          }
          cFile.Write(strMsg3, 0, strMsg3.Length);
          // inizia a mettere i valori delle colonne.
          while (Status)
          {
            iRow++;
            cFile.Write(strMsgEnd, 0, strMsgEnd.Length);
            for (int i = 0; i < max_column; i++)
            {
              int pos = FieldPos(Field[i]);
              string type = GetType(pos);
              if (FieldGet(Field[i]).Length == 0)
              {
                quotient = string.Format(strMsgTTTT, "&nbsp;");
              }
              else
              if ((type == "DECIMAL") || (type == "NUMBER") || (type == "NUMERIC"))
              {
                quotient = string.Format(strMsgTTTTN, FieldGet(pos).Replace('.', ','));
              }
              else if ((type == "FLOAT") || (type == "DOUBLE") || (type == "DOUBLE PRECISION") || (type == "REAL") || (type == "BINARY_FLOAT") || (type == "BINARY_DOUBLE") || (type == "SMALLINT") || (type == "INTEGER") || (type == "MEDIUMINT"))
              {
                quotient = string.Format(strMsgTTTTN, FieldGet(pos).Replace('.', ','));
              }
              else
                quotient = string.Format(strMsgTTTT, FieldGet(pos));
              if ((type == "DECIMAL") || (type == "NUMBER") || (type == "NUMERIC") || (type == "FLOAT") || (type == "DOUBLE") || (type == "DOUBLE PRECISION") || (type == "REAL") || (type == "BINARY_FLOAT") || (type == "BINARY_DOUBLE") || (type == "SMALLINT") || (type == "INTEGER") || (type == "MEDIUMINT"))
              {
                if (iSum != null && iSum[i] && FieldGet(pos).Length > 0)
                  SumColumn[i] += double.Parse(FieldGet(pos), CultureInfo.CurrentCulture);
              }
              cFile.Write(quotient, 0, quotient.Length);
            }
            cFile.Write(strMsg3, 0, strMsg3.Length);
            Skip();
          }
          // totali
          if (iSum != null)
          {
            cFile.Write(strMsgEnd, 0, strMsgEnd.Length);
            for (int i = 0; i < max_column; i++)
            {
              if (!iSum[i])
              {
                quotient = string.Format(strMsgTTTT, "&nbsp;");
              }
              else
              {
                quotient = string.Format(strMsgTTTTN, dateConv.FormatFixed(SumColumn[i], 2).Replace('.', ','));
              }
              cFile.Write(quotient, 0, quotient.Length);
            }
            cFile.Write(strMsg3, 0, strMsg3.Length);
          }
          cFile.Write(SrtEnd, 0, SrtEnd.Length);
          cFile.Close();
          ret = true;
        }
      }
      catch (Exception eError)
      {
        if (cFile != null) cFile.Close();
        LastError = eError.Message;
        FileWriter.WriteError(eError.Message + "\r\n" + FileName);
      }
      return ret;
    }
    #endregion
  }
}
