/*
 * Defines the response envelope used by the service: an untyped ResponseData and a generic
 * ResponseData<T>, both holding Success, Message, Data and Code. Static factories build success
 * and failure values, and a failure keeps Success at its default false. Implicit conversions move
 * values between the two forms, so untyped factories can be returned where a typed result is
 * expected. The generic form adds Pipe, CheckNull and Catch helpers: a failure's message is passed
 * along and the transforming callbacks run only on success. BatchResult folds many typed results
 * into one Batch of successes and failures.
 */
using Microsoft.AspNetCore.Http;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace net.syreRa.Models.json
{
    /// <summary>
    /// 返回数据结构体
    /// </summary>
    public struct ResponseData
    {
        #region 数据

        /// <summary> 请求是否成功 </summary>
        public bool Success { get; set; }

        /// <summary> 错误信息 </summary>
        public string Message { get; set; }
        /// <summary> 返回数据 </summary>
        public object Data { get; set; }
        /// <summary> 返回代码 </summary>
        public int Code { get; set; }
        /// <summary>
        /// 是否为空
        /// </summary>
        [JsonIgnore]
        public readonly bool IsEmpty
        {
            get
            {
                // True only when all four fields hold their defaults, as in default(ResponseData).
                // Ok(null) is not empty because Success is true, but Error(null, null, 0) is.
                return Success == false && Code == 0 && Data == null && Message == null;
            }
        }
        #endregion

        #region 构造函数

        /// <summary>
        /// 构造失败响应结果
        /// </summary>
        /// <param name="msg">错误信息</param>
        /// <param name="data">返回数据</param>
        /// <param name="code">错误代码</param>
        /// <returns></returns>
        public static ResponseData Error(string msg, object data = null, int code = -1)
        {
            // Success stays at its default false. Code is -1 unless the caller passes one.
            return new ResponseData
            {
                Message = msg,
                Data = data,
                Code = code,
            };
        }

        /// <summary>
        /// 构造带有错误信息和错误代码的 Bad Request 状态的响应结果
        /// </summary>
        /// <typeparam name="T">输入参数的类型</typeparam>
        /// <param name="paramName">输入参数的名称</param>
        /// <param name="rawValue">输入参数的原始值</param>
        /// <param name="errorMessage">自定义的错误消息</param>
        /// <returns></returns>
        public static ResponseData BadRequest<T>(string paramName, T rawValue, string errorMessage)
        {
            // Built as ResponseData<object> and returned through its implicit conversion to
            // ResponseData. Data is a one-element array of (name, raw value, message) tuples, e.g.
            // ("page", -1, "must be positive").
            return new ResponseData<object>
            {
                Success = false,
                Code = StatusCodes.Status400BadRequest,
                Message = "输入参数错误",
                Data = new (string, T, string)[] { new(paramName, rawValue, errorMessage) }
            };
        }

        /// <summary>
        /// 构造失败响应结果
        /// </summary>
        /// <typeparam name="TT">返回数据的类型</typeparam>
        /// <param name="msg">错误信息</param>
        /// <param name="data">返回数据</param>
        /// <param name="code">错误代码</param>
        /// <returns></returns>
        public static ResponseData<TT> Error<TT>(string msg, TT data, int code = -1)
        {
            // Same as the untyped Error, but Data keeps its static type TT.
            return new ResponseData<TT>
            {
                Data = data,
                Message = msg,
                Code = code,
            };
        }

        /// <summary>
        /// 构建一个成功响应结果，返回代码始终 0
        /// </summary>
        /// <param name="data">请求成功之后返回的数据</param>
        /// <returns></returns>
        public static ResponseData Ok(object data = null)
        {
            // Code and Message stay at their defaults, 0 and null.
            return new ResponseData
            {
                Success = true,
                Data = data,
            };
        }

        /// <summary>
        /// 构造成功响应结果
        /// </summary>
        /// <typeparam name="TT">返回数据的类型</typeparam>
        /// <param name="data">返回的数据</param>
        /// <returns>成功响应结果</returns>
        public static ResponseData<TT> Ok<TT>(TT data)
        {
            return new ResponseData<TT>
            {
                Success = true,
                Data = data,
            };
        }

        /// <summary>
        /// 返回404的 result
        /// </summary>
        /// <typeparam name="TResult">响应结果的数据类型</typeparam>
        /// <returns></returns>
        public static ResponseData<TResult> NotFound<TResult>()
        {
            // Data is default(TResult), which is null for reference types.
            return new ResponseData<TResult>
            {
                Success = false,
                Code = StatusCodes.Status404NotFound,
                Message = "Not Found",
            };
        }


        /// <summary>
        /// 获取批量处理的响应结果
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="resultList"></param>
        /// <returns></returns>
        public static ResponseData<ResponseData.Batch<T>> BatchResult<T>(IEnumerable<ResponseData<T>> resultList)
        {
            // All returns true for an empty sequence. An empty resultList therefore also takes
            // this branch and yields code 90001 with an empty Fails.
            if (resultList.All(d => !d.Success)) // 全部失败
            {
                // Fail lists every item as a failure and leaves Success null.
                return new ResponseData<ResponseData.Batch<T>>
                {
                    Success = false,
                    Data = ResponseData.Batch<T>.Fail(resultList),
                    Message = "全部失败",
                    Code = 90001,
                };
            }

            // One success is enough for the whole batch to succeed. Failed items still appear in
            // Fails.
            return new ResponseData<ResponseData.Batch<T>>
            {
                Success = true,
                Data = ResponseData.Batch<T>.Create(resultList),
            };
        }

        /// <summary>
        /// Splits a batch into the Data of each successful item and a message-and-code record for
        /// each failed one.
        /// </summary>
        public struct Batch<TResult>
        {
            public IEnumerable<TResult> Success { get; set; }
            public IEnumerable<BatchItem> Fails { get; set; }
            [JsonIgnore]
            public readonly bool IsEmpty
            {
                get
                {
                    // Only a default Batch is empty, since Create sets both members and Fail sets
                    // Fails.
                    return Success == null
                        && Fails == null
                        ;
                }
            }
            public static Batch<TResult> Create(IEnumerable<ResponseData<TResult>> resultList)
            {
                // Both members are deferred LINQ queries over resultList, so each read, such as
                // serialization, enumerates the source again. A success contributes only its Data,
                // and its Message and Code are dropped.
                return new Batch<TResult>
                {
                    Fails = resultList.Where(i => !i.Success).Select(i => new BatchItem(i.Message, i.Code)),
                    Success = resultList.Where(i => i.Success).Select(i => i.Data),
                };
            }
            public static Batch<TResult> Fail(IEnumerable<ResponseData<TResult>> resultList)
            {
                return new Batch<TResult>
                {
                    Fails = resultList.Select(i => new BatchItem(i.Message, i.Code)),
                };
            }

            /// <summary>
            /// Carries a failed item's Message and Code, without its Data.
            /// </summary>
            public struct BatchItem
            {
                public string Message { get; set; }

                public int Code { get; set; }

                internal BatchItem(string msg, int code)
                {
                    this.Message = msg;
                    this.Code = code;
                }
            }
        }
        /// <summary>
        /// A failed untyped response with code 500 and no data.
        /// </summary>
        public static ResponseData NotImplemented()
        {
            return Error("未实现", code: StatusCodes.Status500InternalServerError);
        }
        /// <summary>
        /// Wraps the same value in a completed task for async callers.
        /// </summary>
        public static Task<ResponseData> NotImplementedAsync()
        {
            return Task.FromResult(Error("未实现", code: StatusCodes.Status500InternalServerError));
        }
        #endregion
    }






    /// <summary>
    /// 返回数据结构体
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public struct ResponseData<T>
    {
        #region 数据

        /// <summary> 请求是否成功 </summary>
        public bool Success { get; set; }

        /// <summary> 错误信息 </summary>
        public string Message { get; set; }
        /// <summary> 返回数据 </summary>
        public T Data { get; set; }
        /// <summary> 返回代码 </summary>
        public int Code { get; set; }
        /// <summary>
        /// 是否为空
        /// </summary>
        [JsonIgnore]
        public readonly bool IsEmpty
        {
            get
            {
                return Success == false && Code == 0 && Data == null && Message == null;
            }
        }
        #endregion
        #region 构造函数

        /// <summary>
        /// 构造失败响应
        /// </summary>
        /// <param name="msg">错误消息</param>
        /// <param name="code">错误代码</param>
        /// <returns></returns>
        public static ResponseData<T> Error(string msg, int code = -1)
        {
            // Success stays false and Data stays default. Use this when no payload is needed.
            return new ResponseData<T>
            {
                Message = msg,
                Code = code,
            };
        }

        /// <summary>
        /// 构造失败响应结果
        /// </summary>
        /// <param name="msg">错误信息</param>
        /// <param name="data">返回数据</param>
        /// <param name="code">错误代码</param>
        /// <returns></returns>
        public static ResponseData<T> Error(string msg, T data, int code = -1)
        {
            return new ResponseData<T>
            {
                Data = data,
                Message = msg,
                Code = code,
            };
        }
        /// <summary>
        /// 构造失败响应
        /// </summary>
        /// <param name="result">失败信息</param>
        /// <param name="code">异常代码</param>
        /// <returns></returns>
        public static ResponseData<T> Error(ResponseData result, int code = -1)
        {
            // Copies only Message from result, and Data is default. Code comes from the parameter,
            // so result's own Code is not kept.
            return new ResponseData<T>
            {
                Message = result.Message,
                Code = code,
            };
        }

        /// <summary>
        /// 构建成功响应
        /// </summary>
        /// <param name="data">响应数据</param>
        /// <returns></returns>
        public static ResponseData<T> Ok(T data)
        {
            return new ResponseData<T>
            {
                Success = true,
                Data = data,
            };
        }
        #endregion

        #region 方法
        /// <summary>
        /// 处理接口
        /// 将当前类型通过对应转换函数转成另一种 ResponseData
        /// </summary>
        /// <typeparam name="Tout">转换结果的数据类型</typeparam>
        /// <param name="action">转换函数</param>
        /// <param name="errorMsg">失败时候的错误信息</param>
        /// <returns></returns>
        public readonly ResponseData<Tout> Pipe<Tout>(Func<T, ResponseData<Tout>> action,
            string errorMsg = "") // 失败时的错误返回
        {
            // A failure short-circuits: action is not called, and errorMsg is used only when
            // Message is null. The new error's Code is -1, not the original Code.
            if (!Success)
            {
                return ResponseData<Tout>.Error(Message ?? errorMsg);
            }
            // On success the callback's response is returned as is, including any failure it
            // reports.
            var res = action(Data);
            return res;
        }

        /// <summary>
        /// 处理当前返回结果，并返回转换后的数据类型
        /// </summary>
        /// <typeparam name="Tout">输出的数据类型</typeparam>
        /// <param name="check">检查当前值是否符合预期的函数</param>
        /// <param name="action">将当前结果进行转换的函数</param>
        /// <param name="errorMsg">失败的错误响应</param>
        /// <returns>转换后的响应结果</returns>
        public readonly ResponseData<Tout> Pipe<Tout>(
            Func<T, bool> check, // 处理数据结构
            Func<T, Tout> action, // 处理数据结构
            string errorMsg = "") // 失败时的错误返回
        {
            if (!Success)
            {
                // Here errorMsg is not used for the incoming failure; only Message carries over.
                return ResponseData<Tout>.Error(Message);
            }

            // A failed check and a null result both map to errorMsg, or to the fixed text when
            // errorMsg is blank.
            if (!check(Data))
                return ResponseData<Tout>.Error(string.IsNullOrWhiteSpace(errorMsg) ? "异常错误" : errorMsg);

            var data = action(Data);

            // For a non-nullable value type Tout this comparison is always false, so only check
            // can reject the value.
            if (data == null)
                return ResponseData<Tout>.Error(string.IsNullOrWhiteSpace(errorMsg) ? "异常错误" : errorMsg);

            return ResponseData<Tout>.Ok(data);
        }

        /// <summary>
        /// 处理接口，并自定义处理失败时的错误返回
        /// </summary>
        /// <typeparam name="Tout">转换结果的数据类型</typeparam>
        /// <param name="check"> 检查数据是否符合预期 </param>
        /// <param name="action">处理数据</param>
        /// <param name="getError">获取错误信息的函数，用于构造失败时的响应结果</param>
        /// <param name="errorMsg">失败时候的错误信息</param>
        /// <returns></returns>
        public readonly ResponseData<Tout> Pipe<Tout>(
            Func<T, bool> check, // 处理数据结构
            Func<T, Tout> action, // 处理数据结构
            Func<T, string> getError, // 获取错误返回
            string errorMsg = "") // 失败时的错误返回
        {
            if (!Success)
            {
                return ResponseData<Tout>.Error(Message);
            }
            // getError receives the current Data. When it returns blank text the message falls
            // back to errorMsg, which defaults to an empty string.
            if (!check(Data))
            {
                var err = getError(Data);
                return ResponseData<Tout>.Error(string.IsNullOrWhiteSpace(err) ? errorMsg : err);
            }
            var data = action(Data);
            // The same getError fallback is used when action yields null.
            if (data == null)
            {
                var err = getError(Data);
                return ResponseData<Tout>.Error(string.IsNullOrWhiteSpace(err) ? errorMsg : err);
            }
            return ResponseData<Tout>.Ok(data);
        }


        /// <summary>
        /// 捕捉器，根据错误信息返回新的响应结果
        /// </summary>
        /// <param name="checkFail">检查是否失败的方法，接受一个当前状态作为参数</param>
        /// <param name="action">如果当前状态是失败的，则执行此方法</param>
        /// <returns></returns>
        public readonly ResponseData<T> Catch(Func<ResponseData<T>, bool> checkFail, Action<ResponseData<T>> action)
        {
            // action receives a copy of this struct, so changes it makes do not show in the
            // returned value. Either way the original result is returned unchanged.
            if (!checkFail(this)) return this; // 不是失败状态就不处理
            action(this);
            return this;
        }
        /// <summary>
        /// 空检查
        /// </summary>
        /// <param name="errorMsg"></param>
        public readonly ResponseData<T> CheckNull(string errorMsg)
        {
            // A failure passes on its Message with Code reset to -1. A success with null Data
            // becomes a failure carrying errorMsg.
            if (!Success)
                return ResponseData<T>.Error(Message);
            if (Data == null)
                return ResponseData<T>.Error(errorMsg);
            return this;
        }

        /// <summary>
        /// 通过当前返回结果，获取一个最终值
        /// </summary>
        /// <typeparam name="TResult">返回值类型</typeparam>
        /// <param name="func">获取最终结果的方法</param>
        /// <param name="dv">失败或数据为空时返回的默认值</param>
        /// <returns>最终结果</returns>
        public readonly TResult Pipe<TResult>(Func<T, TResult> func, TResult dv)
        {
            // dv is returned both for a failure and for a success whose Data is null. For example,
            // Ok<string>(null).Pipe(s => s.Length, -1) gives -1.
            if (!Success || Data == null)
            {
                return dv;
            }
            return func(Data);
        }


        /// <summary>
        /// 通过当前返回结果，获取一个最终值
        /// </summary>
        /// <typeparam name="TResult">返回值类型</typeparam>
        /// <param name="func">获取最终结果的方法</param>
        /// <param name="dv">失败或数据为空时返回的默认值</param>
        /// <returns>最终结果</returns>
        public readonly TResult IsSuccess<TResult>(Func<T, TResult> func, TResult dv)
        {
            // Behaves the same as the value-returning Pipe overload.
            if (!Success || Data == null)
            {
                return dv;
            }
            return func(Data);
        }
        #endregion

        #region 重写与运算
        /// <summary>
        /// 重写相等运算
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator ==(ResponseData<T> left, ResponseData<T> right)
            => left.Equals(right);

        /// <summary>
        /// 重写不等运算
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator !=(ResponseData<T> left, ResponseData<T> right)
            => !left.Equals(right);

        /// <summary>
        /// Data is kept only when the untyped value is a T; otherwise it becomes default. For
        /// example, Ok("abc") converted to ResponseData&lt;int&gt; succeeds with Data 0.
        /// </summary>
        public static implicit operator ResponseData<T>(ResponseData r)
        {
            return new ResponseData<T>
            {
                Success = r.Success,
                Data = r.Data is T data ? data : default,
                Code = r.Code,
                Message = r.Message,
            };
        }
        /// <summary>
        /// Data is boxed into object for value types. The other three fields are copied across
        /// unchanged.
        /// </summary>
        public static implicit operator ResponseData(ResponseData<T> r)
        {
            return new ResponseData
            {
                Success = r.Success,
                Data = r.Data,
                Code = r.Code,
                Message = r.Message,
            };
        }

        /// <summary>
        /// 重写 GetHashCode
        /// </summary>
        /// <returns></returns>
        public override readonly int GetHashCode()
        {
            // A success hashes by Data, or by true when Data is null. A failure hashes by Code, or
            // by Message when Code is 0. So two failures with the same non-zero Code hash alike
            // whatever their messages.
            return Success
            ? Data != null ? Data.GetHashCode() : true.GetHashCode() // 成功返回数据或真
            : Code == 0 ? (Message?.GetHashCode() ?? 0) : Code.GetHashCode(); // 失败，返回代码或错误信息
        }
        #endregion
    }
}
