/*
 * Maps Guid values for Dapper as text: columns are parsed from their string form, and parameters
 * are sent as strings.
 */
using Dapper;
using System;
using System.Data;

namespace Shared.Data
{
    public class GuidTypeHandler : SqlMapper.TypeHandler<Guid>
    {
        public override Guid Parse(object value)
        {
            var valueString = value.ToString();

            try
            {
                return new Guid(valueString);
            }
            catch (Exception)
            {
                // Text that isn't a valid Guid becomes Guid.Empty instead of raising an error.
                return Guid.Empty;
            }
        }

        public override void SetValue(IDbDataParameter parameter, Guid value)
        {
            // Uses the default hyphenated 36-character format.
            parameter.Value = value.ToString();
        }
    }
}
