/*
 * Computes a bonus amount either from ledger totals or from the figures passed in. When fromLedger
 * is set, it turns the month into a quarter, runs two parameterised queries inside the given
 * transaction for received and deducted totals, and divides their difference by three. Otherwise
 * it weighs a percentage of rate times quantity, or the headroom left in balance plus limit,
 * against limit and minimum. A periodKind equal to one stored value switches both paths to a
 * result that ignores the percentage amount.
 */
using System;

internal sealed partial class AttendanceReport
{
 private double CalculateBonus(DbTransaction transaction, String taxId, String branchCode, string month, string reserved, string unitCode, string periodKind, double reservedAmount, double balance, double limit, double minimum, double spent, double rate, double quantity, double percent, bool fromLedger)
 {
  double result = 0.0;
  if (fromLedger)
  {
   // The quarter is the month divided by 3, rounded up: month 5 gives 5/3 = 1 plus 1, so 2, and
   // month 6 gives exactly 2. A month that does not parse becomes 0, and so does the quarter.
   long quarter = Dates.ParseIntOrZero(month) % 3 == 0 ? Dates.ParseIntOrZero(month) / 3 : Dates.ParseIntOrZero(month) / 3 + 1;
   double received;
   double deducted;
   string receivedSql = StringTable.Get(-598128903);
   string deductedSql = StringTable.Get(-598129295);
   // Quarter 4 and any other value, including 0, select the last string.
   string quarterMonths = quarter == 1 ? StringTable.Get(-598200414) : quarter == 2 ? StringTable.Get(-598122366) : quarter == 3 ? StringTable.Get(-598201141) : StringTable.Get(-598196934);
   {
    Shared.MyQuery receivedQuery = connection.AddQuery(receivedSql, [
     new QueryParameter()
     {
      Name = StringTable.Get(-598122264),
	  Value = taxId
     },
     new QueryParameter()
     {
      Name = StringTable.Get(-598122266),
	  Value = branchCode
     },
     new QueryParameter()
     {
      Name = StringTable.Get(-598122252),
	  Value = quarterMonths
     }
    ], true, transaction);
    // A failed query leaves the total at zero instead of throwing, so the subtraction below still
    // runs.
    if (receivedQuery.Status)
    {
     received = receivedQuery.FieldGetDouble(StringTable.Get(-598196904));
    }
    else
    {
     received = 0.0;
    }
    // Each query is freed before the next one is issued on the same connection.
    receivedQuery.FreeQuery();
   }
   {
    Shared.MyQuery deductedQuery = this.connection.AddQuery(deductedSql, [
     new QueryParameter()
     {
      Name = StringTable.Get(-598192230),
	  Value = taxId
     },
     new QueryParameter()
     {
      Name = StringTable.Get(-598179845),
	  Value = branchCode
     },
     new QueryParameter()
     {
      Name = StringTable.Get(-598180127),
	  Value = unitCode
     },
     new QueryParameter()
     {
      Name = StringTable.Get(-598180127),
	  Value = unitCode
     },
     new QueryParameter()
     {
      Name = StringTable.Get(-598152287),
	  Value = Dates.FormatFixed((double)quarter, 0)
     }
    ], true, transaction);
    if (deductedQuery.Status)
    {
     deducted = deductedQuery.FieldGetDouble(StringTable.Get(-598196904));
    }
    else
    {
     deducted = 0.0;
    }
    deductedQuery.FreeQuery();
   }
   // For the matching period kind the ledger average is used as is. Otherwise the larger of the
   // percentage amount and that average wins. For example, rate 10, quantity 30 and percent 50
   // give 150, against (600 - 150) / 3 = 150; that is not larger, so the average is used.
   if (periodKind == StringTable.Get(-598201720))
   {
    result = (received - deducted) / 3.0;
   }
   else if ((rate * quantity * percent / 100.0) > ((received - deducted) / 3.0))
   {
    result = (rate * quantity * percent / 100.0);
   }
   else
   {
    result = (received - deducted) / 3.0;
   }
  }
  else if (periodKind == StringTable.Get(-598201720))
  {
   // The headroom is balance plus limit minus spent, capped at limit and floored at zero: balance
   // 200, limit 500 and spent 300 give 400.
   if (spent > ((balance + limit)))
   {
    result = 0.0;
   }
   else if ((balance + limit - spent) >= limit)
   {
    result = limit;
   }
   else
   {
    result = balance + limit - spent;
   }
  }
  else if (spent > ((balance + limit)))
  {
   // Once spending has passed balance plus limit, a percentage amount below limit is paid as is.
   // Otherwise minimum replaces limit when minimum is nonzero.
   if ((rate * quantity * percent / 100.0) < limit)
   {
    result = (rate * quantity * percent / 100.0);
   }
   else
   {
    if (minimum != 0)
    {
     result = minimum;
    }
    else
    {
     result = limit;
    }
    // This test uses rate times quantity without the percent factor; when that exceeds the chosen
    // amount, the percentage amount is used instead.
    if ((rate * quantity) > result)
    {
     result = (rate * quantity * percent / 100.0);
    }
   }
  }
  else if ((rate * quantity * percent / 100.0) <= limit)
  {
   if (limit > minimum)
   {
    if ((rate * quantity * percent / 100.0) > limit)
    {
     result = (rate * quantity * percent / 100.0);
    }
    else if ((rate * quantity * percent / 100.0) > minimum)
    {
     result = (rate * quantity * percent / 100.0);
    }
    else
    {
     result = minimum;
    }
   }
   else if ((rate * quantity * percent / 100.0) > minimum)
   {
    result = (rate * quantity * percent / 100.0);
   }
   else
   {
    result = minimum;
   }
  }
  else
  {
   // Above limit the percentage amount is paid with no cap.
   result = (rate * quantity * percent / 100.0);
  }

  return result;
 }
}
